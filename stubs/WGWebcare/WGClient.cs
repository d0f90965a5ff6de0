// Stand-in for the outside smart-card reader library WGWebcare (a card reader device), not the real
// library: only the members the program calls. The card in the reader is a text file holding
// "PIN;FiscalCode"; the environment variable WGWEBCARE_CARD_FILE names it, else it is tscard.txt in
// the reader's working directory. No file means no card.
using System;
using System.IO;

namespace WGWebcare.WGClient
{
    public class WGClient
    {
        private readonly string _workingDirectory;

        public WGClient(string workingDirectory, string options)
        {
            _workingDirectory = workingDirectory.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Reads the card: true with "0;PIN;FiscalCode", or false with the reason.
        /// </summary>
        public bool LeggiTessera(out string message)
        {
            var cardFile = Environment.GetEnvironmentVariable("WGWEBCARE_CARD_FILE")
                           ?? Path.Combine(_workingDirectory, "tscard.txt");
            if (!File.Exists(cardFile))
            {
                message = "No card in the reader";
                return false;
            }

            message = "0;" + File.ReadAllText(cardFile).Trim();
            return true;
        }
    }
}
