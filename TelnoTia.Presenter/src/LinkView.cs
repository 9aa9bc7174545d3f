namespace TelnoTia.Presenter
{
    /// <summary>
    /// A ucDomain (Source) whose selection and export events are dispatched to a linked view (Target).
    /// </summary>
    public class LinkView
    {
        public object Source { get; set; }
        public object Target { get; set; }
    }
}
