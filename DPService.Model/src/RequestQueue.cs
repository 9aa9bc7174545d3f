/*
 * Bindable record of a database name, two keys and a queue value; each setter stores the value and
 * then raises PropertyChanged naming the changed property.
 */
using System.ComponentModel;

namespace DPService.Model
{
    public class RequestQueue : INotifyPropertyChanged
    {
        private string database;
        private string key1;
        private string key2;
        private int valueQueue;

        /// <summary>
        /// The second and third arguments become Key1 and Key2, and ValueQueue starts at 1 without
        /// raising any event.
        /// </summary>
        public RequestQueue(string par_database, string par_value1, string par_value2)
        {
            database = par_database;
            key1 = par_value1;
            key2 = par_value2;
            valueQueue = 1;
        }
       
        public event PropertyChangedEventHandler PropertyChanged;
        public string Database { get { return database; } set { database = value; NotifyPropertyChanged("Database"); } }
        public string Key1 { get { return key1; } set { key1 = value; NotifyPropertyChanged("Key1"); } }
        public string Key2 { get { return key2; } set { key2 = value; NotifyPropertyChanged("Key2"); } }
        public int ValueQueue { get { return valueQueue; } set { valueQueue = value; NotifyPropertyChanged("ValueQueue"); } }

        private void NotifyPropertyChanged(string name)
        {
            // With no subscribers the event field is null, so nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
