/*
 * Holds one number only in encrypted form: the setter encrypts the given text with
 * TALNETRO.Encryption under fixed keys, and each getter decrypts and parses it again. An unset
 * variable reads as 0. The int getter on a FLOAT variable truncates toward zero, so "2.9" gives 2.
 */
using System.Globalization;

public enum ENCRYPTTYPE
{
    INT,
    FLOAT
}

public class EncryptedGameVariable
{
    private const string PASSWORD = "GAME_VAR_KEY_PLACEHOLDER";
    private const string SALT = "GAME_VAR_SALT_PLACEHOLDER";

    private readonly ENCRYPTTYPE type;
    private string encrypted;

    public EncryptedGameVariable(ENCRYPTTYPE type)
    {
        this.type = type;
    }

    public string EncryptedVariable
    {
        get { return encrypted; }
        set { encrypted = TALNETRO.Encryption.Encrypt(PASSWORD, SALT, value); }
    }

    public int GetDecryptedInt
    {
        get { return type == ENCRYPTTYPE.INT ? int.Parse(Decrypted(), CultureInfo.InvariantCulture) : (int)GetDecryptedFloat; }
    }

    public float GetDecryptedFloat
    {
        get { return ParseFloat(Decrypted()); }
    }

    private string Decrypted()
    {
        return encrypted == null ? "0" : TALNETRO.Encryption.Decrypt(PASSWORD, SALT, encrypted);
    }

    // The game writes values with ToString() in the current culture.
    private static float ParseFloat(string text)
    {
        float value;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return value;
        // Reached once invariant parsing fails, so "1,5" written in a comma-decimal culture reads
        // as 1.5; text neither culture accepts gives 0.
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            return value;
        return 0f;
    }
}
