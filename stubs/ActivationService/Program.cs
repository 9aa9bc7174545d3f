// STAND-IN of the maker's activation web service (SOAP RequestCode.asmx), which can't be had here.
// It is a licence server stand-in and ALWAYS REFUSES: every operation (Check2, Check4, Get2, Get4,
// GetOld2, ...) gets a SOAP fault whose detail carries px:code and px:message, as Attiva and the
// gateway read them. It gives no licence, certificate or key. It listens on 127.0.0.1 only.
// Any other path answers 200 with an empty body, whose Date header serves the service's time job.
// Start: mono stubs/ActivationService/bin/Debug/ActivationService.exe [port]   (default 8731)
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ActivationService
{
    public static class Program
    {
        public const string Refusal = "Attivazione rifiutata: il servizio sostitutivo non rilascia licenze";

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:{0}/RequestCode.asmx", port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try { Answer(context); }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                finally { context.Response.Close(); }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            if (!context.Request.Url.AbsolutePath.EndsWith("/RequestCode.asmx", StringComparison.OrdinalIgnoreCase))
                return;
            string code = "1", message = "Richiesta SOAP non valida";
            try
            {
                // The operation is the first element of the SOAP body.
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                XmlNode operation = request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
                if (operation != null)
                {
                    code = "2";
                    message = string.Format("{0} - {1}", operation.LocalName, Refusal);
                }
            }
            catch (XmlException) { }
            Console.WriteLine("{0} {1}: code {2}, {3}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, code, message);

            string fault = string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
                "<faultcode>soap:Server</faultcode><faultstring>{0}</faultstring>" +
                "<detail><px:error xmlns:px=\"urn:activation-service-stand-in\" px:code=\"{1}\" px:message=\"{0}\" /></detail>" +
                "</soap:Fault></soap:Body></soap:Envelope>", SecurityElement.Escape(message), code);
            byte[] body = Encoding.UTF8.GetBytes(fault);
            context.Response.StatusCode = 500;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
