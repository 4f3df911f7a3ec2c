/*
 * Turns a string into its encrypted form and back again.
 */
namespace Pelsara.Galaga.Gameplay.PlayerData
{
    public interface IDataEncryptor
    {
        string EncryptString(string unEncryptedData);
        string DecryptString(string encryptedData);
    }
}
