using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace bralaVo
{
    /// <summary>
    /// Screens and jobs that the main window can be asked for.
    /// </summary>
    public enum OP
    {
        SCREEN_RUN,
        SCREEN_SETUP,
        SCREEN_DATABASE,
        SCREEN_REMOTE_FILES,
        SCREEN_PROPERTIES,
        LOAD_REMOTE_BROWSE,
        LOAD_DEVICE_ADD
    }

    public static class OPExtensions
    {
        /// <summary>
        /// The screen op itself, as a request to switch it on.
        /// </summary>
        public static OP On(this OP op)
        {
            return op;
        }
    }

    /// <summary>
    /// States that dbConnectionState reports for the device link.
    /// </summary>
    public static class ConnectionS3000
    {
        public const int STATUS_OFFLINE = 0;
        public const int STATUS_ONLINE = 1;
    }

    /// <summary>
    /// The application: the gateway object, the main window's shared parts and the data folders.
    /// </summary>
    public class bralaVo
    {
        public static bool DEBUG_GUI = false;
        public const int DEFAULT_SCREEN_WIDTH = 240;
        public const int DEFAULT_SCREEN_HEIGHT = 400;

        public static Gateway pGateway = new Gateway();
        public static piLibrary piLibrary = new piLibrary();
        public static frmMain mainForm;
        public static ToolStripStatusLabel tsslFile = new ToolStripStatusLabel();

        public static string OUTPUT_DIR = piFiles.PATH_DATA + "Output";
        public static string INPUT_DIR = piFiles.PATH_DATA + "Input";
        public static string ARCHIVE_DIR = piFiles.PATH_DATA + "Archive";
        public static string SEND_DIR = piFiles.PATH_DATA + "Send";

        public static void Debug(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text);
        }

        public static void _debug(string text)
        {
            if (DEBUG_GUI)
                Debug(text);
        }
    }
}
