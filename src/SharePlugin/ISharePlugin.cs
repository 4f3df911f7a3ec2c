/*
 * Shares message text together with a subject title and a file path.
 */
namespace Pelsara.SharePlugin
{
    public interface ISharePlugin
    {
        void Share(string messageText, string subjectTitle, string filePath);
    }
}
