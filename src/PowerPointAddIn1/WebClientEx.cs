using System;

namespace PowerPointAddIn1
{
    public class WebClientEx : System.Net.WebClient
    {
        public WebClientEx() : base()
        {
        }

        protected override System.Net.WebRequest GetWebRequest(Uri address)
        {
            System.Net.WebRequest objWebRequest = base.GetWebRequest(address);
            // Applies to each request and replaces the 100-second WebRequest default.
            objWebRequest.Timeout = 3000;  //超时3秒   
            return objWebRequest;
        }
    }
}
