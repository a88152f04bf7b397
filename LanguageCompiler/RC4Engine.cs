namespace LanguageCompiler
{
    /// <summary>
    /// Stand-in for the language tables' decryption engine. The tables stay hidden: Decrypt
    /// decodes nothing and hands the text back as it came.
    /// </summary>
    public class RC4Engine
    {
        public bool Unicode { get; set; }
        public string EncryptionKey { get; set; }
        public string CryptedText { get; set; }
        public string InClearText { get; private set; }

        public void Decrypt()
        {
            InClearText = CryptedText;
        }
    }
}
