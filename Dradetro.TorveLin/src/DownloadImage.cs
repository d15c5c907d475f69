/*
 * Fetches an image from a URL through a caller-supplied WebClient, optionally routed through a
 * proxy, and keeps the decoded result in the public Bitmap field. Download reports its outcome as
 * a string: empty on success, otherwise an error message. An HTTP 404 counts as success and yields
 * a substitute image from resources. SaveImage writes the Bitmap set by an earlier Download and
 * does nothing before one. MakeGrayscale is a static helper that does not touch instance state.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace Dradetro.TorveLin
{
    public class DownloadImage
    {
        private readonly string _imageUrl;
        public Bitmap Bitmap;
        public WebClient WebClient;
        private string _proxyHost;
        private int? _proxyPort;

        public DownloadImage(WebClient webClient, string imageUrl) : this(webClient, imageUrl, null, null)
        {
        }

        public DownloadImage(WebClient webClient, string imageUrl, string proxyHost, int? proxyPort)
        {
            WebClient = webClient;
            _imageUrl = imageUrl;
            _proxyHost = proxyHost;
            _proxyPort = proxyPort;
        }

        public string Download()
        {
            try
            {
                // The proxy is set only when both host and port were supplied; otherwise the
                // WebClient keeps whatever proxy it already had.
                if (_proxyHost != null && _proxyPort != null)
                {
                    WebClient.Proxy = new WebProxy(_proxyHost, _proxyPort.Value);
                }

                Stream stream = WebClient.OpenRead(_imageUrl);
                // Bitmap is assigned only for a non-null, readable stream; otherwise a message is
                // returned and Bitmap keeps its previous value.
                if (stream != null && stream.CanRead)
                {
                    Bitmap = new Bitmap(stream);
                    stream.Flush();
                    stream.Close();
                    return "";
                }

                return "Couldn't read the specified url";
            }
            catch (WebException webex)
            {
                // Only protocol errors that carry a response are examined further; timeouts,
                // name-resolution and other failures simply return the exception message.
                if (webex.Status == WebExceptionStatus.ProtocolError)
                {
                    if (webex.Response != null)
                    {
                        HttpWebResponse httpWebResponse = (HttpWebResponse)webex.Response;

                        if (httpWebResponse.StatusCode == HttpStatusCode.NotFound)
                        {
                            // A missing image counts as success: a copy of the bundled resource
                            // image becomes the Bitmap and the empty string signals no error.
                            Bitmap = new Bitmap(Dradetro.TorveLin.Properties.Resources.Tile404);
                            return "";
                        }
                        else
                        {
                            return webex.Message;
                        }
                    }
                    else
                    {
                        return webex.Message;
                    }
                }
                return webex.Message;
            }
        }

        public void SaveImage(string filename, ImageFormat format)
        {
            if (Bitmap != null)
            {
                Bitmap.Save(filename, format);
            }
        }

        /// <summary>
        /// Draws original through a color matrix so each output channel becomes 0.3·R + 0.59·G +
        /// 0.11·B, with alpha unchanged; pure red (255, 0, 0) gives about 76 in every channel. A
        /// new bitmap is returned and original is left as is.
        /// </summary>
        public static Bitmap MakeGrayscale(Bitmap original)
        {
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);

            //get a graphics object from the new image
            Graphics g = Graphics.FromImage(newBitmap);

            //create the grayscale ColorMatrix
            ColorMatrix colorMatrix = new ColorMatrix(
               new float[][] 
      {
         new float[] {.3f, .3f, .3f, 0, 0},
         new float[] {.59f, .59f, .59f, 0, 0},
         new float[] {.11f, .11f, .11f, 0, 0},
         new float[] {0, 0, 0, 1, 0},
         new float[] {0, 0, 0, 0, 1}
      });

            //create some image attributes
            ImageAttributes attributes = new ImageAttributes();

            //set the color matrix attribute
            attributes.SetColorMatrix(colorMatrix);

            //draw the original image on the new image
            //using the grayscale color matrix
            g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
               0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

            //dispose the Graphics object
            g.Dispose();
            return newBitmap;
        }
    }
}
