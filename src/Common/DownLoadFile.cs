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
            if (prog != null)
            {
                // ContentLength is -1 when the server sends no length, and the cast keeps only the
                // low 32 bits of larger values, so Maximum must be at least the final byte count
                // for the Value assignments below to stay in range.
                prog.Maximum = (int)totalBytes;
            }
            Stream st = myrp.GetResponseStream();
            Stream so = new FileStream(filename, FileMode.Create);
            long totalDownloadedByte = 0;
            byte[] by = new byte[1024];
            try
            {
                int osize = st.Read(by, 0, (int)by.Length);
                while (osize > 0)
                {
                    totalDownloadedByte = osize + totalDownloadedByte;
                    // DoEvents lets queued UI messages, including clicks, run in the middle of the
                    // download, so handlers can re-enter here.
                    Application.DoEvents();
                    so.Write(by, 0, osize);
                    if (prog != null)
                    {
                        prog.Value = (int)totalDownloadedByte;
                    }
                    osize = st.Read(by, 0, (int)by.Length);
                }
            }
            finally
            {
                // The file is closed before the network stream, and both run even when a Read or
                // Write throws.
                so.Close();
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
