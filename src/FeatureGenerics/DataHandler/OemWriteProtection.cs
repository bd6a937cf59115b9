/*
 * Holds a password string; the copy constructor copies it and throws NullReferenceException when
 * given null.
 */
namespace FeatureGenerics.DataHandler
{
    public class OemWriteProtection
    {
        public OemWriteProtection()
        {
        }

        public OemWriteProtection(OemWriteProtection oemWriteProtection)
        {
            this.Password = oemWriteProtection.Password;
        }

        public string Password { get; set; }
    }
}
