/*
 * Turns one log record and its device, race and user identifiers into a message string.
 */
using SelnoRa.Framework;

namespace SelnoRa.Model {
    public interface IMessageGenerator {
        string CreateMessage(LogRecord record, string deviceId, uint raceId, uint userId, uint privacy, string trackee);
    }
}
