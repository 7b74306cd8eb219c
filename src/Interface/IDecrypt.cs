using System.Threading.Tasks;

namespace SydaBex.Interface
{
    /// <summary>
    /// Decrypts the settings strings of the media service. Only the platform projects implement it.
    /// </summary>
    public interface IDecrypt
    {
        Task<string> Decrypt(string text, string password);
    }
}
