using Common.Helper;
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SymeLor.Listners
{
    public class ListnerHttp
    {
        /// <summary>
        /// Static, so every new instance replaces the listener that all instances use.
        /// </summary>
        private static HttpListener _httpListener;
        private bool _continue;


        public ListnerHttp(string[] prefixes)
        {
            _httpListener = new HttpListener();
            foreach (string s in prefixes)
            {
                _httpListener.Prefixes.Add(s);
            }
        }

        public void Start()
        {
            run();
        }

        public void Stop()
        {
            _continue = false;
            _httpListener.Stop();
        }


        private void run()
        {
            // Repeated Start calls while running return here and do not start a second loop.
            if (_continue)
                return;

            _continue = true;
            _httpListener.Start();

            Task.Run(() =>
            {
                // The flag is read between requests; Stop also stops the listener, which ends the
                // waiting GetContext.
                while (_continue)
                {
                    try
                    {
                        HttpListenerContext context = _httpListener.GetContext();
                        handleContext(context);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and the loop keeps accepting requests.
                        Logger.Error(ex);
                    }
                }
                return;
            });
        }

        private void handleContext(HttpListenerContext context)
        {
            // Each request runs on its own task, so the loop goes straight back to GetContext.
            Task.Run(() =>
            {
                try
                {
                    byte[] content = Encoding.UTF8.GetBytes($"Message Content");
                    // The length must be set before the first write, because headers are sent with
                    // it.
                    context.Response.ContentLength64 = content.Length;
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                return;
            });
        }

    }
}
