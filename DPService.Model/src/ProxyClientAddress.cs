/*
 * Plain holder for a host name or address and a port, with no validation.
 */
namespace DPService.Model
{
    public class ProxyClientAddress
    {
        private string nameOrAddress;

        public string NameOrAddress
        {
            get { return nameOrAddress; }
            set { nameOrAddress = value; }
        }
        private int port;

        public int Port
        {
            get { return port; }
            set { port = value; }
        }
    }
}
