using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace DalroBex.Common
{
    /// <summary>
    /// HTTP请求
    /// </summary>
    public class HttpClient
    {
        public delegate void LabelChangeHandler(Label label, string text);
        public delegate void ProgressChangeHandler(ProgressBar progressBar, int value);

        /// <summary>
        /// 上传速度变化
        /// </summary>
        public static event LabelChangeHandler OnLabelChange;
        /// <summary>
        /// 上传进度变化
        /// </summary>
        public static event ProgressChangeHandler OnProgressChange;

        public string Url { get; set; }

        public HttpClient()
        {
        }

        public HttpClient(string url)
        {
            Url = url;
        }

        /// <summary>
        /// GET请求Url，按响应的字符集返回文本，未指定时为UTF-8
        /// </summary>
        /// <returns></returns>
        public string GetString()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return ReadString(response);
            }
        }

        private static string ReadString(HttpWebResponse response)
        {
            Encoding encoding = Encoding.UTF8;
            string contentType = response.ContentType ?? "";
            int i = contentType.ToLower().IndexOf("charset=");
            if (i >= 0)
            {
                encoding = Encoding.GetEncoding(contentType.Substring(i + 8).Split(';')[0].Trim('"', ' '));
            }
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 以multipart/form-data上传文件，分块写入并报告进度和速度
        /// </summary>
        /// <param name="url">上传地址</param>
        /// <param name="file">本地文件</param>
        /// <param name="saveName">上传的文件名</param>
        /// <param name="cookies">Cookie请求头</param>
        /// <param name="bar">进度条</param>
        /// <param name="label">速度标签</param>
        /// <returns>服务器的应答</returns>
        public static string Upload_Request(string url, string file, string saveName, string cookies, ProgressBar bar, Label label)
        {
            string boundary = "----DalroBex" + System.DateTime.Now.Ticks.ToString("x");
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + saveName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Headers[HttpRequestHeader.Cookie] = cookies;
            request.AllowWriteStreamBuffering = false;
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                long length = fs.Length;
                request.ContentLength = head.Length + length + tail.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(head, 0, head.Length);
                    byte[] buffer = new byte[16384];
                    long sent = 0;
                    Stopwatch watch = Stopwatch.StartNew();
                    int read;
                    while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                        sent += read;
                        if (OnProgressChange != null)
                        {
                            OnProgressChange(bar, (int)(bar.Maximum * ((double)sent / length)));
                        }
                        if (OnLabelChange != null)
                        {
                            double seconds = System.Math.Max(watch.Elapsed.TotalSeconds, 0.001);
                            OnLabelChange(label, (sent / 1024.0 / seconds).ToString("0.0") + " KB/s");
                        }
                    }
                    stream.Write(tail, 0, tail.Length);
                }
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return ReadString(response);
            }
        }
    }
}
