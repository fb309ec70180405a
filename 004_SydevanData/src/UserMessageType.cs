/*
 * Five kinds of user message, numbered zero to four in declared order.
 */
namespace Sydevan.Data
{
    public enum UserMessageType
    {
        Message,
        OK,
        Warning,
        Error,
        Question
    }
}
