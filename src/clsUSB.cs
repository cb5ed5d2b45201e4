/*
 * Numeric codes for a framed message protocol: the stages a received frame passes through, message
 * types, parameter identifiers carried in a payload, and file and data-type codes. These numbers
 * are the values exchanged, so changing one changes what is sent or understood.
 */
namespace bralaVo
{
    #region enums and structures

    /// <summary>
    /// Stages follow frame order: preamble, payload length, message type and header checksum, then
    /// the payload and its own checksum. Their ordinals run from 0 to 5.
    /// </summary>
    enum RMODE { PREAMBLE, PAYLOAD_LENGTH, MESSAGE_TYPE, HEADER_CHECKSUM, PAYLOAD, PAYLOAD_CHECKSUM };

    /// <summary>
    /// With no explicit values, FONT is 0, XML is 1 and IMAGE is 2.
    /// </summary>
    enum FILE_LIST_TYPE { FONT, XML, IMAGE };
    enum FILE_ATTRIBUTE { READ_ONLY = 0, DELETE = 1 };

    /// <summary>
    /// Codes run from 1 to 45 with no gaps, and reusing a number would make two message types
    /// indistinguishable.
    /// </summary>
    public enum PIM
    {
        NEW_OBJECT = 1,
        NEW_CLIENT = 2,
        GRAB_SCREEN = 3,
        MOUSE_CLICK = 4,
        GET_TEMPLATES = 5,
        ACK_OK = 6,
        ACK_FAIL = 7,
        ACK_POSTPONE = 8,
        GET_DB = 9,
        DEVICE_REPORT = 10,
        DB_FROM_DEVICE = 11,
        DB_SLIDE = 12,
        ACK_DB = 13,
        KEEP_ALIVE = 14,
        REMOVE_OBJECT_DATA = 15,
        GATEWAY_SCREEN_CAPTURE_ON = 16,
        GATEWAY_SCREEN_CAPTURE_OFF = 17,
        DEVICE_PUSH_XML = 18,
        DEVICE_PULL_XML = 19,
        WARM_RESET = 20,
        XML_FILE = 21,
        ACK_REMOVE_OBJECT_DATA = 22,
        PING = 23,
        GET_PROCESSES = 24,
        DEVICE_COMMS_READY = 25,
        OBJECT_ACCEPT = 26,
        DEVICE_NAME = 27,
        DATETIME = 28,
        HUB_PING = 29,
        GET_ITEM_ORDER = 30,
        GET_FILE_LIST = 31,
        DELETE_FILE = 32,
        ADD_FILE = 33,
        GET_FILE = 34,
        GET_TABLE = 35,
        RESET_DB = 36,
        SET_FILE = 37,
        GET_CHILD_OBJECTS = 38,
        PRINT_BITMAP = 39,
        CLEAR_QUE = 40,
        GET_QUE_COUNT = 41,
        HOLD_OFF_DATA = 42,
        GET_ITEMS = 43,
        GET_XML_FILE = 44,
        CLOSE_CONNECTION = 45
    }

    enum PIP
    {
        ID = 1,
        PROCESS_ID = 2,
        NAME = 3,
        IMAGE = 4,
        LOCATION = 5,
        TEMPLATE = 6,
        PROCESS = 7,
        MAC = 8,
        IP = 9,
        OBJECT = 10,
        FILENAME = 11,
        ACCEPT = 12,
        DT_YEAR = 13,
        DT_MONTH = 14,
        DT_WEEK = 15,
        DT_DAY = 16,
        DT_HOUR = 17,
        DT_MINUTE = 18,
        DT_SECOND = 19,
        DEVICE_TYPE_ID = 20,
        TICKS = 21,
        FILE = 22,
        FILE_TYPE = 23,
        FILE_ATTRIBUTES = 24,
        FILE_BINARY_DATA = 25,
        FILE_PATH = 26,
        TABLE_NAME = 27,
        TABLE_RECORD_COUNT = 28,
        TABLE_PAGE = 29,
        TABLE_PAGE_SIZE = 30,
        TABLE_DB = 31,
        CHILD_STATUS = 32,
        COUNT = 33,
        HOLD_OFF = 34,
        WIDTH = 35,
        HEIGHT = 36,
        ITEM_INFO = 37
    }

    /// <summary>
    /// Each value is a single bit (1, 2, 4, 8, 16), so values can be combined; for example, TEXT |
    /// LIST is 5.
    /// </summary>
    public enum PI_DATATYPE
    {
        TEXT = 1,
        NUMERIC = 2,
        LIST = 4,
        NOTE = 8,
        DATETIME = 16
    }
    #endregion
}
