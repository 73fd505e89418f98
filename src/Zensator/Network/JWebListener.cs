/*
 * Runs an HttpListener on a port and answers each incoming request on its own task. Subclasses
 * override ReadDataGet and ReadDataPost to handle requests and return a status code. The listener
 * then writes that code, with the code's name as a UTF-8 body, and closes the response.
 * StartHttpListener sets up the listener field and starts an accept loop that never exits.
 */
using System;
using System.Text;
using System.Net;
using System.Threading.Tasks;

namespace Zensator.Network
{
    public class JWebListener
    {
        public class Document : Attribute
        {
            public string Name;

            public Document(string s)
            {
                Name = s;
            }
        }
        // HttpListener
        protected HttpListener _http_listener;

        // Function

        public bool StartHttpListener(int port)
        {
            _http_listener = new HttpListener();
            // The "*" host binds every host name on the port. On Windows this usually needs
            // administrator rights or a URL reservation, hence the start-failure hint.
            _http_listener.Prefixes.Add(string.Format("http://*:{0}/", port));
            try
            {
                // This limit governs outgoing ServicePoint connections per host, not the requests
                // this listener accepts.
                ServicePointManager.DefaultConnectionLimit = 30;
                _http_listener.Start();
            }
            catch (HttpListenerException e)
            {
                JLogger.Write("Server Start Fail.");
                JLogger.Write("Please check administrator rights or port numbers.");
                JLogger.Write(e.ToString());
                // Blocks until console input so the failure messages stay visible before returning
                // false.
                Console.Read();
                return false;
            }

            // GetContext blocks until a request arrives. Each context is handed to a separate task
            // so a slow handler does not delay accepting the next one.
            _ = Task.Run(() =>
            {
                while (true)
                {
                    var ctx = _http_listener.GetContext();
                    _ = Task.Run(async () =>
                    {
                        HttpStatusCode status;
                        // A handler that throws is logged and answered with 500, so the
                        // response is still closed.
                        try
                        {
                            if (ctx.Request.HttpMethod == "POST")
                            {
                                status = await ReadDataPost(ctx);
                            }
                            else
                            {
                                status = ReadDataGet(ctx);
                            }
                        }
                        catch (Exception e)
                        {
                            JLogger.WriteError(e.ToString());
                            status = HttpStatusCode.InternalServerError;
                        }
                        // The body is the enum name, e.g. 404 sends "NotFound" and 500 sends
                        // "InternalServerError". The length is set before the write because
                        // headers go out with the first write.
                        var buffer = Encoding.UTF8.GetBytes(status.ToString());

                        ctx.Response.StatusCode = (int)status;
                        ctx.Response.ContentEncoding = Encoding.UTF8;
                        ctx.Response.ContentLength64 = buffer.Length;
                        ctx.Response.OutputStream.Write(buffer, 0, buffer.Length);

                        ctx.Response.OutputStream.Close();
                        ctx.Response.Close();

                        return;
                    });
                }
            });


            return true;
        }
        /// <summary>
        /// Default GET handling does not read the request and answers 200.
        /// </summary>
        protected virtual HttpStatusCode ReadDataGet(HttpListenerContext ctx)
        {
            return HttpStatusCode.OK;
        }

        /// <summary>
        /// Default POST handling also answers 200; an override can read the body asynchronously.
        /// </summary>
        protected virtual async Task<HttpStatusCode> ReadDataPost(HttpListenerContext ctx)
        {
            return await Task.Run(() =>
            {
                return HttpStatusCode.OK;
            });
        }

    }
}
