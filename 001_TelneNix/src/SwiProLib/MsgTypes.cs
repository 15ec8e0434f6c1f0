/*
 * Defines the numeric codes carried in the first byte of a USB packet. Commands is the V2
 * bootloader command set. MsgTypes lists a second set of message types, grouped as product
 * queries, user settings, status, DIP switches, debug and user memory. Both are plain int enums
 * with no behaviour, so a sender and a receiver must agree on each value.
 */
namespace SwiProLib
{
    /// <summary>
    /// Repeats the V2 values from TelneNix.Commands in a separate namespace, so the
    /// two sets must be changed together. Values must stay below 256 to fit the command byte.
    /// </summary>
    internal enum Commands : int
    {
        V2_GET_VERSIONS = 240,
        V2_ERASE_CHIP = 241,
        V2_FLASH_DATA = 242,
        V2_RUN_APP = 243,
        V2_FLASH_DATA_RET = 244,
        V2_DECRYPT_FILE_INFO = 245,
        V2_UNKNOWN_MSG = 246,
        V2_GET_SERIAL_NUMBER = 247,
        V2_GET_SERIAL_NUMBER_REPLY = 248,
    }    

    /// <summary>
    /// Requests take odd values, and each reply takes the next even value. So reply = request + 1
    /// holds for every pair from 1 to 48, while USB_MSG_RSVD, USB_DEBUG and
    /// USB_MSG_ERROR_UNKNOWN_MESSAGE stand alone with no partner.
    /// </summary>
    internal enum MsgTypes : int
    {
        USB_MSG_RSVD = 0,

        USB_MSG_GET_PRODUCT_NAME = 1,
        USB_MSG_GET_PRODUCT_NAME_REPLY = 2,
        USB_MSG_GET_PRODUCT_VERSION = 3,
        USB_MSG_GET_PRODUCT_VERSION_REPLY = 4,
        USB_MSG_GET_BOOTLOADER_VERSIONS = 5,
        USB_MSG_GET_BOOTLOADER_VERSIONS_REPLY = 6,

        // User setting messages
        USB_MSG_UMS_GET_VEH_CFG = 7,
        USB_MSG_UMS_GET_VEH_CFG_REPLY = 8,
        USB_MSG_UMS_SET_VEH_CFG = 9,
        USB_MSG_UMS_SET_VEH_CFG_REPLY = 10,
        USB_MSG_UMS_GET_RADIO_CFG = 11,
        USB_MSG_UMS_GET_RADIO_CFG_REPLY = 12,
        USB_MSG_UMS_SET_RADIO_CFG = 13,
        USB_MSG_UMS_SET_RADIO_CFG_REPLY = 14,
        USB_MSG_LMS_GET_ANALOG_VALUES = 15,
        USB_MSG_LMS_GET_ANALOG_VALUES_REPLY = 16,
        USB_MSG_LMS_SET_ANALOG_VALUES = 17,
        USB_MSG_LMS_SET_ANALOG_VALUES_REPLY = 18,
        USB_MSG_AMS_GET_REMAP_TABLE = 19,
        USB_MSG_AMS_GET_REMAP_TABLE_REPLY = 20,
        USB_MSG_AMS_SET_REMAP_TABLE = 21,
        USB_MSG_AMS_SET_REMAP_TABLE_REPLY = 22,
        USB_MSG_AMS_GET_LONG_PRESS_DELAY = 23,
        USB_MSG_AMS_GET_LONG_PRESS_DELAY_REPLY = 24,
        USB_MSG_AMS_SET_LONG_PRESS_DELAY = 25,
        USB_MSG_AMS_SET_LONG_PRESS_DELAY_REPLY = 26,

        // Some Status Messages
        USB_MSG_AMS_GET_VEHICLE_SWITCHES = 27,
        USB_MSG_AMS_GET_VEHICLE_SWITCHES_REPLY = 28,
        USB_MSG_AMS_GET_RADIO_SWITCHES = 29,
        USB_MSG_AMS_GET_RADIO_SWITCHES_REPLY = 30,
        USB_MSG_GET_AVAILABLE_OE_SWC_BTNS = 31,
        USB_MSG_GET_AVAILABLE_OE_SWC_BTNS_REPLY = 32,

        // DIP Switch Setting Messages
        USB_MSG_GET_CURRENT_DIP_SWITCHES = 33,
        USB_MSG_GET_CURRENT_DIP_SWITCHES_REPLY = 34,
        USB_MSG_LEARN_MODE = 35,
        USB_MSG_LEARN_MODE_REPLY = 36,
        USB_MSG_JUMP_BOOTLOADER = 37,
        USB_MSG_JUMP_BOOTLOADER_REPLY = 38,

        // Debug
        USB_MSG_GET_DEBUG_MODE = 39,
        USB_MSG_GET_DEBUG_MODE_REPLY = 40,
        USB_MSG_SET_DEBUG_MODE = 41,
        USB_MSG_SET_DEBUG_MODE_REPLY = 42,

        /// <summary>
        /// Written in hex, this is 85 in decimal, the largest member, and it has no reply value.
        /// </summary>
        USB_DEBUG = 0x55,
        
        /// <summary>
        /// Values 43 and 44 are not assigned, and the odd/even pairing picks up again here with 45
        /// and 46.
        /// </summary>
        USB_MSG_GET_USER_MEM = 45,
        USB_MSG_GET_USER_MEM_REPLY = 46,
        USB_MSG_SET_USER_MEM = 47,
        USB_MSG_SET_USER_MEM_REPLY = 48,

        /// <summary>
        /// Has no request partner, and 60 lies outside the paired run that ends at 48.
        /// </summary>
        USB_MSG_ERROR_UNKNOWN_MESSAGE = 60,
    }
}
