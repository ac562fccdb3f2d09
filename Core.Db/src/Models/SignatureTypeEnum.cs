/*
 * Signature capture method; None is 2, while TouchScreen is the default 0.
 */
namespace Core.Db.Models
{    
    public enum SignatureTypeEnum
    {
        TouchScreen = 0,
        TopazSigPad = 1,
        None = 2
    }
}
