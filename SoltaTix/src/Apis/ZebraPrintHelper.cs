/*
 * Sends a raw byte command to a named Windows printer through the spooler API. The steps are: open
 * the printer, start a RAW document and a page, write the bytes, then end the page, end the
 * document and close the printer in reverse order. Each handle or document that was opened is
 * closed in a finally block, so an early false return still releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace SoltaTix.Apis
{
    /// <summary>
    /// The command language the printer takes.
    /// </summary>
    public enum ProgrammingLanguage
    {
        EPL
    }

    /// <summary>
    /// How the printer is reached; DRV goes through its Windows driver.
    /// </summary>
    public enum DeviceType
    {
        DRV
    }

    /// <summary>
    /// Sends raw commands, such as the cash drawer kick, to the named Windows printer through the
    /// spooler (winspool.drv), as one RAW document.
    /// </summary>
    public static class ZebraPrintHelper
    {
        public static ProgrammingLanguage PrinterProgrammingLanguage { get; set; }
        public static string PrinterName { get; set; }
        public static DeviceType PrinterType { get; set; }

        /// <summary>
        /// This is the DOC_INFO_1 layout for StartDocPrinter level 1. It is a class, so it is
        /// passed by reference as the API expects. It is Unicode to match the wide entry point that
        /// CharSet selects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFO
        {
            public string pDocName;
            /// <summary>
            /// Left null, so the output goes to the printer's port rather than to a file.
            /// </summary>
            public string pOutputFile;
            /// <summary>
            /// With the RAW data type, the spooler passes the bytes through untouched instead of
            /// rendering them through the driver.
            /// </summary>
            public string pDataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO pDocInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// Returns true when every byte reached the spooler.
        /// </summary>
        public static bool PrintCommand(byte[] command)
        {
            IntPtr printer;
            // When the name is unknown, OpenPrinter fails here, before anything is open, so there
            // is nothing to close.
            if (!OpenPrinter(PrinterName, out printer, IntPtr.Zero)) return false;
            try
            {
                if (!StartDocPrinter(printer, 1, new DOCINFO { pDocName = "RAW", pDataType = "RAW" })) return false;
                try
                {
                    int written = 0;
                    // The && short-circuits: if the page does not start, nothing is written and
                    // written stays 0. A null command throws at command.Length, but the finally
                    // blocks still end the document and close the printer.
                    bool ok = StartPagePrinter(printer) && WritePrinter(printer, command, command.Length, out written);
                    EndPagePrinter(printer);
                    // A partial write fails the call; for example, 3 of 5 bytes written returns
                    // false even though WritePrinter itself succeeded.
                    return ok && written == command.Length;
                }
                finally
                {
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                ClosePrinter(printer);
            }
        }
    }
}
