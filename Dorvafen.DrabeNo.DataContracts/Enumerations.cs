/*
 * Plain enums with no serialization attributes, each numbered explicitly from 0; in
 * MessagePriority the number is one less than the name, so Priority1 is 0.
 */
namespace Dorvafen.DrabeNo.DataContracts
{
    public enum MessagePriority
    {
        Priority1 = 0,
        Priority2 = 1,
        Priority3 = 2,
        Priority4 = 3
    }

    public enum MessageRoute
    {
        FastTrack = 0,
        Normal = 1
    }

    public enum NotificationType
    {
        Dispense = 0,
        Owing = 1,
        Planned = 2
    }

    public enum NotificationStatus
    {
        Delivered = 0,
        Pending = 1,
        NotStarted = 2
    }
}
