// Replacement for BestHTTP (HTTPResponse): status, headers and body of a finished request.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public byte[] Data { get; internal set; }
        // Header names are lower case.
        public Dictionary<string, List<string>> Headers { get; internal set; }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public string DataAsText
        {
            get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
        }
    }
}
