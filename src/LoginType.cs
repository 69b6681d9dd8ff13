/*
 * Two kinds of login: AutodeskId and CustomerUserId.
 */
namespace TelneBex
{
    public enum LoginType
    {
        AutodeskId,
        CustomerUserId
    }
}
