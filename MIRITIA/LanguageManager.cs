/*
 * Reads localized text from RC4-encrypted .LSX files embedded as manifest resources.
 * InitializeLanguageManager builds one shared LanguageManager for a language code. Its constructor
 * opens Res_<code>.LSX, reads a header and an index of blocks, and picks a decryption key from the
 * code. Static calls such as GetString and LoadStrings then seek to a block, read its strings and
 * decrypt each one. The IsX and GetLanguagesList methods only test which language resources exist.
 * CryptedIniFileManger uses the same index-and-block layout, with its own header text, for any
 * named resource; it has one fixed key and each instance stands alone.
 */
using System;
using System.IO;
using System.Reflection;

namespace MIRITIA
{
    #region LanguageManager

    public partial class LanguageManager
    {
        /// <summary>
        /// Resource stream of the loaded .LSX file, kept open for the instance's lifetime because
        /// every block is read from it on demand; null when no resource was found or after Dispose.
        /// </summary>
        private Stream fs;
        /// <summary>
        /// Reader over fs that reads the header, the index and every string. A Seek on fs moves
        /// where its next read starts.
        /// </summary>
        private BinaryReader br;
        /// <summary>
        /// One entry per block of strings: Position is the absolute byte offset of the block in the
        /// stream and Length is how many strings it holds. The constructor sets it to an empty
        /// array when the resource is missing. It stays null if the resource exists but its header
        /// text does not match.
        /// </summary>
        private TIndexer[] m_IndexArray;
        /// <summary>
        /// Block cached by LoadStandardString for GetStandardString; null until that call.
        /// </summary>
        private String[] strListStandard;

        /// <summary>
        /// Shared instance used by every static accessor. It is null before
        /// InitializeLanguageManager and after DestroyLanguageManager, and static calls other than
        /// GetString then throw NullReferenceException.
        /// </summary>
        private static LanguageManager m_LanguageManager = null;
        /// <summary>
        /// Namespace that IsLanguage prefixes to resource names; set by InitializeLanguageManager.
        /// </summary>
        private static String m_sNamespace;
        /// <summary>
        /// Decryptor shared by all reads of this instance. DecryptLine sets its input and reads its
        /// output in separate steps, so one instance must not be read from several threads at once.
        /// </summary>
        private LanguageCompiler.RC4Engine m_RC4Engine;

        /// <summary>
        /// Assembly searched by IsLanguage; Destroy does not clear it, so language checks keep
        /// working after the manager is destroyed.
        /// </summary>
        static private Assembly m_MainAssembly = null;

        /// <summary>
        /// Replaces the shared manager with a new one for sLanguagePrefix, searching resources
        /// under nameSpace + ".Languages". Call it before any other static member, including the
        /// IsX checks, which need the stored assembly and namespace.
        /// </summary>
        public static void InitializeLanguageManager(Assembly assembly, String nameSpace, String sLanguagePrefix)
        {
            m_MainAssembly = assembly;

            // Disposes the previous manager first, closing its resource stream before the field is
            // overwritten.
            DestroyLanguageManager();
            m_sNamespace = nameSpace;
            m_LanguageManager = new LanguageManager(m_MainAssembly, nameSpace, sLanguagePrefix);
        }

        public static void DestroyLanguageManager()
        {
            if (m_LanguageManager != null)
            {
                m_LanguageManager.Dispose();
                m_LanguageManager = null;
            }
        }

        /// <summary>
        /// Returns the decrypted strings of block iIndex, or an empty array when iIndex is outside
        /// the index. Unlike GetString it does not catch the exception thrown when no manager
        /// exists.
        /// </summary>
        public static String[] LoadStrings(Int32 iIndex)
        {
            return (m_LanguageManager.LoadStringsFromIndex(iIndex));
        }

        /// <summary>
        /// First string of the last block in the file. With an empty index, IndexCount - 1 is -1,
        /// so LoadStringsFromIndex returns an empty array and the result is "".
        /// </summary>
        public static String GetLastString()
        {
            return (GetString(m_LanguageManager.IndexCount - 1, 0, ""));
        }

        /// <summary>
        /// All strings of the last block; an empty array when the index is empty.
        /// </summary>
        public static String[] GetLastStrings()
        {
            return (LoadStrings(m_LanguageManager.IndexCount - 1));
        }

        /// <summary>
        /// Returns string index of block resIndex, falling back to defaultValue. For example, a
        /// block of three strings with index 1 gives its second string, while an unknown resIndex
        /// gives an empty block and so defaultValue.
        /// </summary>
        public static String GetString(Int32 resIndex, Int32 index, String defaultValue)
        {
            // The catch turns any failure into defaultValue: no manager, a null index after a bad
            // header, a disposed stream, or an error while reading or decrypting.
            try
            {
                String[] sl = m_LanguageManager.LoadStringsFromIndex(resIndex);

                // An out-of-range resIndex and a block with zero strings both arrive here as an
                // empty array.
                if (sl.Length == 0)
                    return defaultValue;
                else
                {
                    if (index > sl.Length)
                        return defaultValue;
                    else
                        return sl[index];
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Opens the language file for sLanguagePrefix and prepares the decryptor. A missing file
        /// is not an error: the manager then has an empty index and every lookup returns empty
        /// results or defaults.
        /// </summary>
        public LanguageManager(System.Reflection.Assembly assembly, String nameSpace, String sLanguagePrefix)
        {
            // The UK and US prefixes are replaced by EN here, so they load Res_EN.LSX. Because the
            // key is chosen after this replacement, they also get the English key.
            if ((sLanguagePrefix == LANGUAGE_ENGLISH_UK) ||
                (sLanguagePrefix == LANGUAGE_ENGLISH_US))
            {
                sLanguagePrefix = LANGUAGE_ENGLISH;
            }

            // For the prefix "IT" and namespace "App" the resource name becomes
            // "App.Languages.Res_IT.LSX".
            String sFile = "Res_" + sLanguagePrefix + ".LSX";
            // Tests that the resource exists before LoadIndex opens it again and keeps the stream.
            if (assembly.GetManifestResourceStream(nameSpace + ".Languages." + sFile) != null)
            {
                LoadIndex(assembly, nameSpace + ".Languages", sFile);
            }
            else
                if (m_IndexArray == null)
                {
                    // An empty index keeps IndexCount and LoadStringsFromIndex working without a
                    // file: the count is 0 and every block is empty.
                    m_IndexArray = new TIndexer[0];
                }

            // Unicode is switched on for language files; CryptedIniFileManger leaves this property
            // as the engine's default.
            m_RC4Engine = new LanguageCompiler.RC4Engine();
            m_RC4Engine.Unicode = true;

            // Picks the key that belongs to the language code. A prefix that matches none of these
            // branches leaves EncryptionKey as the engine sets it by default.
            if (sLanguagePrefix == LANGUAGE_ITALIAN)
                m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_ITA;
            else
                if (sLanguagePrefix == LANGUAGE_ENGLISH)
                    m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_ENG;
                else
                    if (sLanguagePrefix == LANGUAGE_PORTUGUESE_BR)
                        m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_BRA;
                    else
                        if (sLanguagePrefix == LANGUAGE_TURKISH)
                            m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_TUR;
                        else
                            if (sLanguagePrefix == LANGUAGE_LITUANIAN)
                                m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_LTN;
                            else
                                if (sLanguagePrefix == LANGUAGE_GERMAN)
                                    m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_GER;
                                else
                                    if (sLanguagePrefix == LANGUAGE_SPANISH)
                                        m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_ESP;
                                    else
                                        if (sLanguagePrefix == LANGUAGE_SPANISH_MEX)
                                            m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_MEX;
                                        else
                                            if (sLanguagePrefix == LANGUAGE_FRENCH)
                                                m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_FRA;
                                            else
                                                if (sLanguagePrefix == LANGUAGE_DUTCH)
                                                    m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_DUT;
                                                else
                                                    if (sLanguagePrefix == LANGUAGE_RUSSIAN)
                                                        m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_RUS;
                                                    else
                                                        if (sLanguagePrefix == LANGUAGE_FINLAND)
                                                            m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_FIN;
                                                        else
                                                            if (sLanguagePrefix == LANGUAGE_POLISH)
                                                                m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_POL;
                                                            else
                                                                if (sLanguagePrefix == LANGUAGE_HUNGARIAN)
                                                                    m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_HUN;
                                                                else
                                                                    if (sLanguagePrefix == LANGUAGE_NORWAY)
                                                                        m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_NOR;
                                                                    else
                                                                        if (sLanguagePrefix == LANGUAGE_SWEDISH)
                                                                            m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_SWE;
                                                                        else
                                                                            if (sLanguagePrefix == LANGUAGE_BULGARIAN)
                                                                                m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_BUL;
                                                                            else
                                                                                if (sLanguagePrefix == LANGUAGE_KOREAN)
                                                                                    m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_KOR;
                                                                                else
                                                                                    if (sLanguagePrefix == LANGUAGE_CZECH)
                                                                                        m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_CZE;
                                                                                    else
                                                                                        if (sLanguagePrefix == LANGUAGE_LATVIAN)
                                                                                            m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_LTV;
                                                                                        else
                                                                                            if (sLanguagePrefix == LANGUAGE_ALBANIAN)
                                                                                                m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_ALB;
                                                                                            else
                                                                                                if (sLanguagePrefix == LANGUAGE_GREEK)
                                                                                                    m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_GRK;
                                                                                                else
                                                                                                    if (sLanguagePrefix == LANGUAGE_ENGLISH_UK)
                                                                                                        m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_UK;
                                                                                                    else
                                                                                                        if (sLanguagePrefix == LANGUAGE_ENGLISH_US)
                                                                                                            m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_US;
                                                                                                        else
                                                                                                            if (sLanguagePrefix == LANGUAGE_DANISH)
                                                                                                                m_RC4Engine.EncryptionKey = LANGUAGE_CRYPT_DAN;

            // The standard-button block stays unloaded until LoadStandardString is called.
            strListStandard = null;
        }

        /// <summary>
        /// Releases the reader and the resource stream. Setting both to null makes a second call do
        /// nothing; a later block read then fails on the null stream.
        /// </summary>
        public void Dispose()
        {
            if (br != null)
            {
                br.Close();
                br = null;
            }

            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
        }

        /// <summary>
        /// Number of blocks in the index. It throws if the index was never built because the header
        /// did not match.
        /// </summary>
        Int32 IndexCount
        {
            get
            {
                return (m_IndexArray.Length);
            }
        }

        /// <summary>
        /// Reads the file header and block index. The layout is a length-prefixed header string,
        /// two characters that are skipped, an Int32 count, and then count pairs of Int32 Position
        /// and Int32 Length. The stream stays open for later block reads.
        /// </summary>
        void LoadIndex(System.Reflection.Assembly assembly, String nameSpace, String sFile)
        {
            fs = assembly.GetManifestResourceStream(nameSpace + "." + sFile);
            if (fs != null)
            {
                br = new BinaryReader(fs);

                // A file whose first string is not this header is ignored and its index stays
                // null, although fs and br remain open.
                if (br.ReadString() == "MIRITIA Srl - Language system file.")
                {
                    // Two characters follow the header; they are read only to move past them. With
                    // the reader's default UTF-8 decoding, each one may take more than one byte.
                    br.ReadChar();
                    br.ReadChar();

                    // Count of blocks, read as a 4-byte little-endian integer.
                    Int32 iIndexCount = br.ReadInt32();
                    m_IndexArray = new TIndexer[iIndexCount];

                    // Each entry takes 8 bytes. With a count of 3, the index is 12 more bytes
                    // after the count.
                    for (Int32 i = 0; i < iIndexCount; i++)
                    {
                        m_IndexArray[i].Position = br.ReadInt32();
                        m_IndexArray[i].Length = br.ReadInt32();
                    }
                }
            }
        }

        /// <summary>
        /// Seeks to the block's start and reads its Length strings in order, decrypting each one.
        /// For example, the entry {Position = 1200, Length = 3} means a seek to byte 1200, three
        /// strings read and decrypted, and an array of three returned.
        /// </summary>
        String[] LoadStringsFromIndex(Int32 iIndex)
        {
            // A negative index or one past the end returns an empty array instead of throwing.
            if ((iIndex >= 0) &&
                (iIndex < m_IndexArray.Length))
            {
                String[] sl = new String[m_IndexArray[iIndex].Length];

                // Position is taken from the start of the stream, so blocks can be read in any
                // order and more than once.
                fs.Seek(m_IndexArray[iIndex].Position, SeekOrigin.Begin);

                for (Int32 i = 0; i < m_IndexArray[iIndex].Length; i++)
                {
                    // Each string is stored with a 7-bit encoded byte-length prefix, as
                    // BinaryReader.ReadString expects.
                    sl[i] = br.ReadString();

                    // Decrypts the array element in place, so the returned array holds clear text
                    // only.
                    DecryptLine(ref sl[i]);
                }

                return (sl);
            }
            else
                return (new String[0]);
        }

        /// <summary>
        /// Runs one stored string through the shared engine and replaces it with the clear text.
        /// </summary>
        void DecryptLine(ref String sLine)
        {
            m_RC4Engine.CryptedText = sLine;
            m_RC4Engine.Decrypt();
            sLine = m_RC4Engine.InClearText;
        }

        /// <summary>
        /// True when the language file for the given code is embedded. The name is built as the
        /// constructor builds it, for example "App.Languages.Res_DE.LSX" for "DE". It needs
        /// InitializeLanguageManager to have set the assembly and namespace.
        /// </summary>
        private static Boolean IsLanguage(String sLanguage)
        {
            return (m_MainAssembly.GetManifestResourceStream(m_sNamespace + ".Languages.Res_" + sLanguage + ".LSX") != null);
        }

        /// <summary>
        /// The IsX methods each test one code through IsLanguage and do not depend on which
        /// language is currently loaded.
        /// </summary>
        public static Boolean IsEnglish()
        {
            return (IsLanguage(LANGUAGE_ENGLISH));
        }

        public static Boolean IsItalian()
        {
            return (IsLanguage(LANGUAGE_ITALIAN));
        }

        public static Boolean IsPortogueseBrasil()
        {
            return (IsLanguage(LANGUAGE_PORTUGUESE_BR));
        }

        public static Boolean IsTurkish()
        {
            return (IsLanguage(LANGUAGE_TURKISH));
        }

        public static Boolean IsGerman()
        {
            return (IsLanguage(LANGUAGE_GERMAN));
        }

        public static Boolean IsLituanian()
        {
            return (IsLanguage(LANGUAGE_LITUANIAN));
        }

        public static Boolean IsRussian()
        {
            return (IsLanguage(LANGUAGE_RUSSIAN));
        }

        public static Boolean IsSpanish()
        {
            return (IsLanguage(LANGUAGE_SPANISH));
        }

        public static Boolean IsSpanishMexican()
        {
            return (IsLanguage(LANGUAGE_SPANISH_MEX));
        }

        public static Boolean IsDanish()
        {
            return (IsLanguage(LANGUAGE_DANISH));
        }

        public static Boolean IsFrench()
        {
            return (IsLanguage(LANGUAGE_FRENCH));
        }

        public static Boolean IsDutch()
        {
            return (IsLanguage(LANGUAGE_DUTCH));
        }

        public static Boolean IsFinland()
        {
            return (IsLanguage(LANGUAGE_FINLAND));
        }

        public static Boolean IsLatvian()
        {
            return (IsLanguage(LANGUAGE_LATVIAN));
        }

        public static Boolean IsPolish()
        {
            return (IsLanguage(LANGUAGE_POLISH));
        }

        public static Boolean IsHungarian()
        {
            return (IsLanguage(LANGUAGE_HUNGARIAN));
        }

        public static Boolean IsNorway()
        {
            return (IsLanguage(LANGUAGE_NORWAY));
        }

        public static Boolean IsSwedish()
        {
            return (IsLanguage(LANGUAGE_SWEDISH));
        }

        public static Boolean IsBulgarian()
        {
            return (IsLanguage(LANGUAGE_BULGARIAN));
        }

        public static Boolean IsKorean()
        {
            return (IsLanguage(LANGUAGE_KOREAN));
        }

        public static Boolean IsCZech()
        {
            return (IsLanguage(LANGUAGE_CZECH));
        }

        public static Boolean IsAlbanian()
        {
            return (IsLanguage(LANGUAGE_ALBANIAN));
        }

        public static Boolean IsGreek()
        {
            return (IsLanguage(LANGUAGE_GREEK));
        }

        /// <summary>
        /// Tests the EN file, in line with the constructor, which loads Res_EN.LSX for the UK
        /// prefix.
        /// </summary>
        public static Boolean IsEnglishUK()
        {
            return (IsLanguage(LANGUAGE_ENGLISH));
        }

        /// <summary>
        /// Tests the EN file, in line with the constructor, which loads Res_EN.LSX for the US
        /// prefix.
        /// </summary>
        public static Boolean IsEnglishUS()
        {
            return (IsLanguage(LANGUAGE_ENGLISH));
        }

        /// <summary>
        /// Caches the block at index as the standard button texts. The call needs an initialized
        /// manager, because LoadStrings does not catch the exception for a missing one.
        /// </summary>
        public static void LoadStandardString(Int32 index)
        {
            m_LanguageManager.strListStandard = (LoadStrings(index));
        }

        /// <summary>
        /// Maps a StandardString value to a fixed position in the cached block. It returns
        /// "**Error**" when nothing is cached, the block is empty, or the value has no case.
        /// </summary>
        public static String GetStandardString(StandardString typeString)
        {
            if ((m_LanguageManager.strListStandard != null) &&
                (m_LanguageManager.strListStandard.Length != 0))
            {
                switch (typeString)
                {
                    // Positions 0 to 10 hold Ok through Delete in this order. The cached block
                    // needs at least 11 strings, because a shorter one throws
                    // IndexOutOfRangeException for the positions it lacks.
                    case StandardString.Ok: return (m_LanguageManager.strListStandard[0]);
                    case StandardString.Cancel: return (m_LanguageManager.strListStandard[1]);
                    case StandardString.Yes: return (m_LanguageManager.strListStandard[2]);
                    case StandardString.No: return (m_LanguageManager.strListStandard[3]);
                    case StandardString.Apply: return (m_LanguageManager.strListStandard[4]);
                    case StandardString.Back: return (m_LanguageManager.strListStandard[5]);
                    case StandardString.Next: return (m_LanguageManager.strListStandard[6]);
                    case StandardString.Finish: return (m_LanguageManager.strListStandard[7]);
                    case StandardString.Close: return (m_LanguageManager.strListStandard[8]);
                    case StandardString.Abort: return (m_LanguageManager.strListStandard[9]);
                    case StandardString.Delete: return (m_LanguageManager.strListStandard[10]);

                    default: return ("**Error**");
                }
            }
            else
                return ("**Error**");
        }

        /// <summary>
        /// Fills parallel arrays of display names and language codes for every embedded language
        /// file. It sets iIndex to the position of sCurrLanguageSuffix, or leaves it at 0 when that
        /// code is not listed. Whatever arrays the caller passes in are replaced.
        /// </summary>
        public static void GetLanguagesList(ref String[] slLanguages, ref String[] slLanguagesSuffix, String sCurrLanguageSuffix, out Int32 iIndex)
        {
            Int32 i;

            iIndex = 0;
            i = 0;
            // Empty arrays are assigned first, so the outputs are never null even if nothing is
            // found.
            slLanguages = new String[0];
            slLanguagesSuffix = new String[0];

            // Two passes: the first counts the available languages so that the arrays can be sized
            // exactly, and the second fills them. Both passes must test the same set of languages.
            // A language added to only the second pass would overrun the arrays.
            for (Int32 k = 0; k < 2; k++)
            {
                if (k == 0)
                {
                    // Only counts here; the order of these checks does not matter.
                    if (IsEnglish()) i++;
                    if (IsItalian()) i++;
                    if (IsFrench()) i++;
                    if (IsFinland()) i++;
                    if (IsGerman()) i++;
                    if (IsTurkish()) i++;
                    if (IsRussian()) i++;
                    if (IsLatvian()) i++;
                    if (IsPortogueseBrasil()) i++;
                    if (IsSpanish()) i++;
                    if (IsSpanishMexican()) i++;
                    if (IsPolish()) i++;
                    if (IsDutch()) i++;
                    if (IsHungarian()) i++;
                    if (IsNorway()) i++;
                    if (IsSwedish()) i++;
                    if (IsBulgarian()) i++;
                    if (IsKorean()) i++;
                    if (IsCZech()) i++;
                    if (IsAlbanian()) i++;
                    if (IsGreek()) i++;
                    if (IsLituanian()) i++;
                    if (IsEnglishUK()) i++;
                    if (IsEnglishUS()) i++;
                    if (IsDanish()) i++;
                }
                else
                {
                    // For example, with only the IT and DE files present the count is 2.
                    slLanguages = new String[i];
                    slLanguagesSuffix = new String[i];
                    // i is reused as the write position for the second pass.
                    i = 0;

                    // Entries are written in the fixed order of these blocks. With IT and DE
                    // present, German goes to 0 and Italian to 1, and a current code of "IT" sets
                    // iIndex to 1.
                    if (IsAlbanian())
                    {
                        slLanguages[i] = "Albanian";
                        slLanguagesSuffix[i] = LANGUAGE_ALBANIAN;
                        // iIndex records where the current language landed in the list.
                        if (sCurrLanguageSuffix == LANGUAGE_ALBANIAN) iIndex = i;
                        i++;
                    }
                    if (IsBulgarian())
                    {
                        slLanguages[i] = "Bulgarian";
                        slLanguagesSuffix[i] = LANGUAGE_BULGARIAN;
                        if (sCurrLanguageSuffix == LANGUAGE_BULGARIAN) iIndex = i;
                        i++;
                    }
                    if (IsCZech())
                    {
                        slLanguages[i] = "Czech";
                        slLanguagesSuffix[i] = LANGUAGE_CZECH;
                        if (sCurrLanguageSuffix == LANGUAGE_CZECH) iIndex = i;
                        i++;
                    }
                    if (IsDanish())
                    {
                        slLanguages[i] = "Danish";
                        slLanguagesSuffix[i] = LANGUAGE_DANISH;
                        if (sCurrLanguageSuffix == LANGUAGE_DANISH) iIndex = i;
                        i++;
                    }
                    if (IsDutch())
                    {
                        slLanguages[i] = "Dutch";
                        slLanguagesSuffix[i] = LANGUAGE_DUTCH;
                        if (sCurrLanguageSuffix == LANGUAGE_DUTCH) iIndex = i;
                        i++;
                    }
                    if (IsEnglish())
                    {
                        slLanguages[i] = "English";
                        slLanguagesSuffix[i] = LANGUAGE_ENGLISH;
                        if (sCurrLanguageSuffix == LANGUAGE_ENGLISH) iIndex = i;
                        i++;
                    }
                    if (IsEnglishUK())
                    {
                        slLanguages[i] = "English (UK)";
                        slLanguagesSuffix[i] = LANGUAGE_ENGLISH_UK;
                        if (sCurrLanguageSuffix == LANGUAGE_ENGLISH_UK) iIndex = i;
                        i++;
                    }
                    if (IsEnglishUS())
                    {
                        slLanguages[i] = "English (US)";
                        slLanguagesSuffix[i] = LANGUAGE_ENGLISH_US;
                        if (sCurrLanguageSuffix == LANGUAGE_ENGLISH_US) iIndex = i;
                        i++;
                    }
                    if (IsFinland())
                    {
                        slLanguages[i] = "Finnish";
                        slLanguagesSuffix[i] = LANGUAGE_FINLAND;
                        if (sCurrLanguageSuffix == LANGUAGE_FINLAND) iIndex = i;
                        i++;
                    }
                    if (IsFrench())
                    {
                        slLanguages[i] = "French";
                        slLanguagesSuffix[i] = LANGUAGE_FRENCH;
                        if (sCurrLanguageSuffix == LANGUAGE_FRENCH) iIndex = i;
                        i++;
                    }
                    if (IsGerman())
                    {
                        slLanguages[i] = "German";
                        slLanguagesSuffix[i] = LANGUAGE_GERMAN;
                        if (sCurrLanguageSuffix == LANGUAGE_GERMAN) iIndex = i;
                        i++;
                    }
                    if (IsGreek())
                    {
                        slLanguages[i] = "Greek";
                        slLanguagesSuffix[i] = LANGUAGE_GREEK;
                        if (sCurrLanguageSuffix == LANGUAGE_GREEK) iIndex = i;
                        i++;
                    }
                    if (IsHungarian())
                    {
                        slLanguages[i] = "Hungarian";
                        slLanguagesSuffix[i] = LANGUAGE_HUNGARIAN;
                        if (sCurrLanguageSuffix == LANGUAGE_HUNGARIAN) iIndex = i;
                        i++;
                    }
                    if (IsKorean())
                    {
                        slLanguages[i] = "Korean";
                        slLanguagesSuffix[i] = LANGUAGE_KOREAN;
                        if (sCurrLanguageSuffix == LANGUAGE_KOREAN) iIndex = i;
                        i++;
                    }
                    if (IsItalian())
                    {
                        slLanguages[i] = "Italian";
                        slLanguagesSuffix[i] = LANGUAGE_ITALIAN;
                        if (sCurrLanguageSuffix == LANGUAGE_ITALIAN) iIndex = i;
                        i++;
                    }
                    if (IsLatvian())
                    {
                        slLanguages[i] = "Latvian";
                        slLanguagesSuffix[i] = LANGUAGE_LATVIAN;
                        if (sCurrLanguageSuffix == LANGUAGE_LATVIAN) iIndex = i;
                        i++;
                    }
                    if (IsLituanian())
                    {
                        slLanguages[i] = "Lithuanian";
                        slLanguagesSuffix[i] = LANGUAGE_LITUANIAN;
                        if (sCurrLanguageSuffix == LANGUAGE_LITUANIAN) iIndex = i;
                        i++;
                    }
                    if (IsNorway())
                    {
                        slLanguages[i] = "Norvegian";
                        slLanguagesSuffix[i] = LANGUAGE_NORWAY;
                        if (sCurrLanguageSuffix == LANGUAGE_NORWAY) iIndex = i;
                        i++;
                    }
                    if (IsPolish())
                    {
                        slLanguages[i] = "Polish";
                        slLanguagesSuffix[i] = LANGUAGE_POLISH;
                        if (sCurrLanguageSuffix == LANGUAGE_POLISH) iIndex = i;
                        i++;
                    }
                    if (IsPortogueseBrasil())
                    {
                        slLanguages[i] = "Portuguese";
                        slLanguagesSuffix[i] = LANGUAGE_PORTUGUESE_BR;
                        if (sCurrLanguageSuffix == LANGUAGE_PORTUGUESE_BR) iIndex = i;
                        i++;
                    }
                    if (IsRussian())
                    {
                        slLanguages[i] = "Russian";
                        slLanguagesSuffix[i] = LANGUAGE_RUSSIAN;
                        if (sCurrLanguageSuffix == LANGUAGE_RUSSIAN) iIndex = i;
                        i++;
                    }
                    if (IsSpanish())
                    {
                        slLanguages[i] = "Spanish";
                        slLanguagesSuffix[i] = LANGUAGE_SPANISH;
                        if (sCurrLanguageSuffix == LANGUAGE_SPANISH) iIndex = i;
                        i++;
                    }
                    if (IsSpanishMexican())
                    {
                        slLanguages[i] = "Spanish (Mexican)";
                        slLanguagesSuffix[i] = LANGUAGE_SPANISH_MEX;
                        if (sCurrLanguageSuffix == LANGUAGE_SPANISH_MEX) iIndex = i;
                        i++;
                    }
                    if (IsSwedish())
                    {
                        slLanguages[i] = "Swedish";
                        slLanguagesSuffix[i] = LANGUAGE_SWEDISH;
                        if (sCurrLanguageSuffix == LANGUAGE_SWEDISH) iIndex = i;
                        i++;
                    }
                    if (IsTurkish())
                    {
                        slLanguages[i] = "Turkish";
                        slLanguagesSuffix[i] = LANGUAGE_TURKISH;
                        if (sCurrLanguageSuffix == LANGUAGE_TURKISH) iIndex = i;
                        i++;
                    }
                }
            }
        }

        #region Language Name

        /// <summary>
        /// Display names, spelled exactly as GetLanguagesList writes them, so a caller can compare
        /// them with the entries of slLanguages.
        /// </summary>
        public static String LanguageAlbanian
        {
            get
            {
                return ("Albanian");
            }
        }

        public static String LanguageGreek
        {
            get
            {
                return ("Greek");
            }
        }

        public static String LanguageBulgarian
        {
            get
            {
                return ("Bulgarian");
            }
        }

        public static String LanguageCZech
        {
            get
            {
                return ("Czech");
            }
        }

        public static String LanguageEnglish
        {
            get
            {
                return ("English");
            }
        }

        public static String LanguageDutch
        {
            get
            {
                return ("Dutch");
            }
        }

        public static String LanguageFinnish
        {
            get
            {
                return ("Finnish");
            }
        }

        public static String LanguageFrench
        {
            get
            {
                return ("French");
            }
        }

        public static String LanguageGerman
        {
            get
            {
                return ("German");
            }
        }

        public static String LanguageHungarian
        {
            get
            {
                return ("Hungarian");
            }
        }

        public static String LanguageKorean
        {
            get
            {
                return ("Korean");
            }
        }

        public static String LanguageItalian
        {
            get
            {
                return ("Italian");
            }
        }

        public static String LanguageLatvian
        {
            get
            {
                return ("Latvian");
            }
        }

        public static String LanguageLituanian
        {
            get
            {
                return ("Lithuanian");
            }
        }

        public static String LanguageNorvegian
        {
            get
            {
                return ("Norvegian");
            }
        }

        public static String LanguagePolish
        {
            get
            {
                return ("Polish");
            }
        }

        public static String LanguagePortuguese
        {
            get
            {
                return ("Portuguese");
            }
        }

        public static String LanguageRussian
        {
            get
            {
                return ("Russian");
            }
        }

        public static String LanguageSpanish
        {
            get
            {
                return ("Spanish");
            }
        }

        public static String LanguageSpanishMexican
        {
            get
            {
                return ("Spanish (Mexican)");
            }
        }

        public static String LanguageSwedish
        {
            get
            {
                return ("Swedish");
            }
        }

        public static String LanguageTurkish
        {
            get
            {
                return ("Turkish");
            }
        }

        public static String LanguageEnglishUK
        {
            get
            {
                return ("English (UK)");
            }
        }

        public static String LanguageEnglishUS
        {
            get
            {
                return ("English (US)");
            }
        }

        #endregion

        #region Language Keys

        /// <summary>
        /// Keys given to RC4Engine.EncryptionKey by the constructor, one per language code. Each
        /// must be the key its .LSX file was encrypted with, or decryption gives unreadable text.
        /// </summary>
        private static String LANGUAGE_CRYPT_ENG = "<ENGLISH_LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_ITA = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_BRA = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_TUR = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_RUS = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_LTN = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_GER = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_ESP = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_DUT = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_FRA = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_FIN = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_POL = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_HUN = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_NOR = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_SWE = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_BUL = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_KOR = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_CZE = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_LTV = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_ALB = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_GRK = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_UK = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_US = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_MEX = "<LANGUAGE_KEY>";
        private static String LANGUAGE_CRYPT_DAN = "<LANGUAGE_KEY>";

        #endregion

        #region Language Prefix

        /// <summary>
        /// Codes that form resource names as Res_&lt;code&gt;.LSX and that are compared with
        /// sLanguagePrefix and sCurrLanguageSuffix. These are writable static fields, so changing
        /// one changes which resource every lookup uses.
        /// </summary>
        public static String LANGUAGE_ENGLISH = "EN";
        public static String LANGUAGE_ITALIAN = "IT";
        public static String LANGUAGE_PORTUGUESE_BR = "BR";
        public static String LANGUAGE_TURKISH = "TR";
        public static String LANGUAGE_RUSSIAN = "RS";
        public static String LANGUAGE_LITUANIAN = "LT";
        public static String LANGUAGE_GERMAN = "DE";
        public static String LANGUAGE_SPANISH = "ES";
        public static String LANGUAGE_FRENCH = "FR";
        public static String LANGUAGE_DUTCH = "DT";
        public static String LANGUAGE_FINLAND = "FL";
        public static String LANGUAGE_LATVIAN = "LV";
        public static String LANGUAGE_POLISH = "PL";
        public static String LANGUAGE_HUNGARIAN = "HU";
        public static String LANGUAGE_NORWAY = "NO";
        public static String LANGUAGE_SWEDISH = "SW";
        public static String LANGUAGE_BULGARIAN = "BU";
        public static String LANGUAGE_KOREAN = "KR";
        public static String LANGUAGE_CZECH = "CZ";
        public static String LANGUAGE_SLOVAKIA = "SK";
        public static String LANGUAGE_ALBANIAN = "AL";
        public static String LANGUAGE_GREEK = "GR";
        public static String LANGUAGE_ENGLISH_UK = "UK";
        public static String LANGUAGE_ENGLISH_US = "US";
        public static String LANGUAGE_SPANISH_MEX = "MX";
        public static String LANGUAGE_DANISH = "DM";

        #endregion
    }

    #endregion

    #region CryptIniFileManger

    /// <summary>
    /// Reads encrypted string blocks from one embedded data file in the same index-and-block layout
    /// as the language files. It has a different header text and one fixed key. Each instance owns
    /// its stream, and the caller must call Dispose when done with it.
    /// </summary>
    public class CryptedIniFileManger
    {
        /// <summary>
        /// Open resource stream, read again on every block request; null when the resource is
        /// missing or after Dispose.
        /// </summary>
        private Stream fs;
        /// <summary>
        /// Reader over fs; shares its position with the stream that LoadStringsFromIndex seeks.
        /// </summary>
        private BinaryReader br;
        /// <summary>
        /// Block index; empty when the resource is missing and null when its header does not match.
        /// </summary>
        private TIndexer[] m_IndexArray;

        /// <summary>
        /// Decryptor shared by every read, so one instance must not be read from several threads at
        /// once.
        /// </summary>
        private LanguageCompiler.RC4Engine m_RC4Engine;

        /// <summary>
        /// sFile is the full manifest resource name, with no namespace or folder added. A missing
        /// resource leaves an empty index, so every block request returns an empty array.
        /// </summary>
        public CryptedIniFileManger(System.Reflection.Assembly assembly, String sFile)
        {
            if (assembly.GetManifestResourceStream(sFile) != null)
            {
                LoadIndex(assembly, sFile);
            }
            else
                if (m_IndexArray == null)
                {
                    // An empty index makes LoadStringsFromIndex return empty arrays without
                    // touching the absent stream.
                    m_IndexArray = new TIndexer[0];
                }

            // The key is fixed for every data file, and Unicode is not set here.
            m_RC4Engine = new LanguageCompiler.RC4Engine();
            m_RC4Engine.EncryptionKey = KEY_CRYPT;
        }

        /// <summary>
        /// Closes the reader and stream and nulls them, so repeated calls are harmless. A block
        /// read after this fails on the null stream.
        /// </summary>
        public void Dispose()
        {
            if (br != null)
            {
                br.Close();
                br = null;
            }

            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
        }

        /// <summary>
        /// Reads the header, skips two characters, then reads an Int32 count and count pairs of
        /// Int32 Position and Length. The stream is left open for block reads.
        /// </summary>
        void LoadIndex(System.Reflection.Assembly assembly, String sFile)
        {
            fs = assembly.GetManifestResourceStream(sFile);
            if (fs != null)
            {
                br = new BinaryReader(fs);

                // Any other header leaves the index null, so a later LoadStringsFromIndex throws
                // instead of returning an empty array.
                if (br.ReadString() == "MIRITIA Srl - Data system file.")
                {
                    br.ReadChar();
                    br.ReadChar();

                    Int32 iIndexCount = br.ReadInt32();
                    m_IndexArray = new TIndexer[iIndexCount];

                    for (Int32 i = 0; i < iIndexCount; i++)
                    {
                        m_IndexArray[i].Position = br.ReadInt32();
                        m_IndexArray[i].Length = br.ReadInt32();
                    }
                }
            }
        }

        /// <summary>
        /// Seeks to the block's absolute Position and reads and decrypts its Length strings. An
        /// index outside the range gives an empty array.
        /// </summary>
        public String[] LoadStringsFromIndex(Int32 iIndex)
        {
            if ((iIndex >= 0) &&
                (iIndex < m_IndexArray.Length))
            {
                String[] sl = new String[m_IndexArray[iIndex].Length];

                fs.Seek(m_IndexArray[iIndex].Position, SeekOrigin.Begin);

                for (Int32 i = 0; i < m_IndexArray[iIndex].Length; i++)
                {
                    sl[i] = br.ReadString();

                    DecryptLine(ref sl[i]);
                }

                return (sl);
            }
            else
                return (new String[0]);
        }

        /// <summary>
        /// Passes one stored string through the shared engine and returns the clear text through
        /// the ref parameter.
        /// </summary>
        void DecryptLine(ref String sLine)
        {
            m_RC4Engine.CryptedText = sLine;
            m_RC4Engine.Decrypt();
            sLine = m_RC4Engine.InClearText;
        }

        /// <summary>
        /// Key set on the engine by the constructor for every data file.
        /// </summary>
        static String KEY_CRYPT = "<DATA_FILE_KEY>";
    }

    #endregion
}
