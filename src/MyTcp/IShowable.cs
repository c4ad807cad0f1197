/*
 * Lets other code pass a text message to whatever displays it.
 */
namespace MyTcp
{
    public interface IShowable
    {
        void ShowMessage(string s);
    }
}
