/*
 * One call that shows a short message as a platform toast.
 */
namespace TorteTra
{
    public interface IShowToast
    {
       void ShowToast(string message);
    }
}
