/*
 * Draws a text message onto a plain bitmap and saves it as a GIF, either to a given stream or to
 * the current HTTP response. The shorter overloads fill in a 300x200 size and status 500, and all
 * funnel into the stream overload.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;

namespace Bet.JellyPot {
    public class ErrImg {
        /// <summary>
        /// Used by the overloads that take no width or height.
        /// </summary>
        protected const int errImgDefaultWidth = 300;
        protected const int errImgDefaultHeight = 200;
        
        public static void Write(string s) {
            Write(s, errImgDefaultWidth, errImgDefaultHeight);
        }
        
        public static void Write(int status, string s) {
            Write(status, s, errImgDefaultWidth, errImgDefaultHeight);
        }
        
        public static void Write(string s, int width, int height) {
            // With no status given, 500 is used, so the image gets the red background.
            Write(500, s, width, height);
        }
        
        public static void Write(int status, string s, int width, int height) {
            HttpResponse r = HttpContext.Current.Response;
            string cType = Write(r.OutputStream, status, s, width, height);
            r.ContentType = cType;
            r.StatusCode = status;
            // Ends the response after the image, content type and status are set.
            r.End();
        }
        
        public static string Write(Stream stream, int status, string s, int width, int height) {
            string cType = "image/gif";
            using (Bitmap b = new Bitmap(width, height)) {
                Graphics g = Graphics.FromImage(b);
                // Status 200 gives a pale green background; any other status gives pale red.
                if (status == 200)
                    g.Clear(Color.FromArgb(204, 255, 204));
                else 
                    g.Clear(Color.FromArgb(255, 204, 204));               

                Font f = new Font("uplny nesmysl", 10);
                Brush br = new SolidBrush(Color.Black);                  
                // Text wraps inside a 5-pixel margin, e.g. 300x200 leaves a 290x190 area.
                RectangleF r = new RectangleF(5,5,width-10,height-10);
    
                g.DrawString(s, f, br, r);

                int encQuality = 100;          
                ImageCodecInfo imageCodecInfo = ImgUtils.GetEncoderInfo(cType);
                EncoderParameters encParams = new EncoderParameters(1);
                encParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, encQuality);
                b.Save(stream, imageCodecInfo, encParams);
            }

            // Returns the MIME type so the caller can label the output.
            return cType;
        }
    }
}
