using System;
using System.Net;
using System.IO;
using System.Windows.Forms;

namespace Common
{
    public class DownLoadFile
    {
        /// <summary>
        /// Copies the response body at URL into filename in 1024-byte chunks, moving prog along
        /// when one is given. It runs on the calling thread and pumps the message loop between
        /// chunks so the form keeps repainting.
        /// </summary>
        public static void DownloadFile(string URL, string filename, ProgressBar prog)
        {
            HttpWebRequest myrq = (HttpWebRequest)HttpWebRequest.Create(URL);
            HttpWebResponse myrp = (HttpWebResponse)myrq.GetResponse();
            long totalBytes = myrp.ContentLength;
            // A body past int.MaxValue bytes moves the bar one step per scale bytes. ContentLength
            // is -1 when the server sends no length; the bar then counts bytes up to int.MaxValue.
            long scale = totalBytes / int.MaxValue + 1;
            if (prog != null)
            {
                prog.Maximum = totalBytes < 0 ? int.MaxValue : (int)(totalBytes / scale);
            }
            Stream st = myrp.GetResponseStream();
            Stream so = null;
            long totalDownloadedByte = 0;
            byte[] by = new byte[1024];
            try
            {
                so = new FileStream(filename, FileMode.Create);
                int osize = st.Read(by, 0, by.Length);
                while (osize > 0)
                {
                    totalDownloadedByte = osize + totalDownloadedByte;
                    // DoEvents lets queued UI messages, including clicks, run in the middle of the
                    // download, so handlers can re-enter here.
                    Application.DoEvents();
                    so.Write(by, 0, osize);
                    if (prog != null)
                    {
                        prog.Value = (int)Math.Min(totalDownloadedByte / scale, prog.Maximum);
                    }
                    osize = st.Read(by, 0, by.Length);
                }
            }
            finally
            {
                // The file is closed before the network stream, and the network stream is closed
                // even when the file cannot be created or a Read or Write throws.
                if (so != null) so.Close();
                st.Close();
            }
        }

        /// <summary>
        /// Instance overload with no progress bar; it calls the static overload with prog set to
        /// null.
        /// </summary>
        public void DownloadFile(string URL, string filename)
        {
            DownloadFile(URL, filename, null);
        }

    }
}
