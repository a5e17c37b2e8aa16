/*
 * Message kinds Error, Warning, Information and confirm, numbered 0 to 3.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public enum ExceptionTypes
    {
        Error,
        Warning,
        Information,
        confirm
    }
}
