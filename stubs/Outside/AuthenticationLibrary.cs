// Stand-in for the instrument makers' authentication library (a binding not available here): it always refuses, giving no key.
namespace Com.Leicageosystems.Authenticationlibrary
{
    public partial class AuthenticationLibrary
    {
        /// <summary>Refuses every challenge: the key is empty.</summary>
        public static string GetAuthenticationData(int[] identifier, int random, SequenceNumberGenerator generator)
        {
            return "";
        }
    }

    public partial class SequenceNumberGenerator
    {
        private int m_iLast;

        /// <summary>Each read gives the next number of the session.</summary>
        public int NextSequenceNumber
        {
            get { return ++m_iLast; }
        }
    }
}
