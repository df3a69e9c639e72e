using System;
using System.IO;
using System.Web;

using GalviRen;

namespace Bet.JellyPot
{
    public static class DownloadUtils
    {
        /// <summary>
        /// Přidá do odpovědi hlavičku Content-Disposition pro stažení souboru s daným jménem.
        /// </summary>
        /// <param name="fileName"></param>
        public static void AddContentDispositionHeader(string fileName)
        {
            // EscapeDataString leaves only unreserved ASCII characters (letters, digits, "-", ".",
            // "_", "~") unchanged, so equality means the plain quoted form holds the name as is.
            string efileName = Uri.EscapeDataString(fileName);

            string attach;
            if (fileName == efileName) {
                // Jméno zůstává nezměněno.
                attach = string.Format("attachment; filename=\"{0}\"", fileName);
            }
            else {
                // Names with spaces, quotes or non-ASCII characters go in the extended filename*
                // form as percent-encoded UTF-8.
                attach = "attachment; filename*=UTF-8''" + efileName;
            }

            HttpContext.Current.Response.AddHeader("Content-Disposition", attach);
        }

        /// <summary>
        /// Pošle obsah souboru do odpovědi po částech, s bufferem o velikosti 65536 bajtů.
        /// </summary>
        /// <param name="path">Plné lokální jméno souboru v systému souborů.</param>
        public static void SendFileToResponseStream(string path)
        {
            SendFileToResponseStream(path, 65536);
        }

        ///<summary>
        ///Pošle obsah souboru do odpovědi po částech a podle velikosti souboru prodlouží ScriptTimeout.
        ///</summary>
        ///<param name="path">Plné lokální jméno souboru v systému souborů.</param>
        ///<param name="bufferSize">Velikost použitého bufferu (obvykle 4096)</param>
        public static void SendFileToResponseStream(string path, int bufferSize)
        {
            long fileSize = FileUtils.FileSize(path);

            // ScriptTimeout nastavím tak, aby stačil pro přenos rychlostí 200 kB/s, nejméně však 300 s.
            const int desiredBytesPerSecond = 200000;
            // Integer division truncates. A 100,000,000 byte file gives 500 s; anything under
            // 60,000,000 bytes keeps the 300 s floor.
            int neededScriptTimeOut = Math.Max((int)(fileSize / desiredBytesPerSecond), 300);
            // The timeout is only raised, so a longer limit set earlier stays.
            if (HttpContext.Current.Server.ScriptTimeout < neededScriptTimeOut) {
                HttpContext.Current.Server.ScriptTimeout = neededScriptTimeOut;
            }

            bool abort = false;
            try {
                using (FileStream iStream = File.OpenRead(path)) {
                    HttpResponse r = HttpContext.Current.Response;
                    // Clear drops body output already buffered. With buffering off, each chunk
                    // goes to the client as written instead of the whole file being held in
                    // memory.
                    r.Clear();
                    r.Buffer = false;
                    // The length comes from the size read before opening, so the file must not
                    // change while it is sent.
                    r.AddHeader("Content-Length", fileSize.ToString());

                    byte[] buffer = new byte[bufferSize];
                    int bytes = 0;
                    do {
                        bytes = iStream.Read(buffer, 0, buffer.Length);
                        if (r.IsClientConnected) {
                            r.OutputStream.Write(buffer, 0, bytes);
                        }
                    }
                    while (bytes == buffer.Length && r.IsClientConnected && !abort);
                }
            }
            catch (HttpException x) {
                bool bHandled = false;

                // Tyto kódy znamenají, že klient přerušil stahování souboru.
                if (x.Message.Contains("0x800704CD")) {
                    bHandled = true;
                }
                else if (x.Message.Contains("0x80070016")) // ERROR_BAD_COMMAND
                {
                    bHandled = true;
                }
                else if (x.Message.Contains("0x800703E3")) // ERROR_OPERATION_ABORTED
                {
                    bHandled = true;
                }

                // Only client aborts end silently; any other HttpException is rethrown with the
                // original as inner exception.
                if (bHandled) {
                    abort = true;
                }
                else {
                    throw new HttpException("Download exception", x);
                }
            }
        }
    }
}
