/*
 * Enumerations for the kinds of bin, the states a server check reports, and whether recording
 * runs.
 */
namespace EW.Enums
{
    public enum BIN_TYPE
    {
        LOGGER,
        REMOTE
    }

    public enum SERVER_STATE
    {
        STOPPED,
        VALID_SERVER,
        VALID_LEGACY_SERVER,
        INVALID_KEY,
        INVALID_NOT_CONNECTED
    }

    public enum RECORD_STATE
    {
        STOPPED,
        RECORDING
    }
}
