namespace MIRITIA
{
    /// <summary>
    /// One block of a language file: its absolute offset and its number of strings.
    /// </summary>
    public struct TIndexer
    {
        public int Position;
        public int Length;
    }

    /// <summary>
    /// The standard captions, in the order of their slots in the standard block.
    /// </summary>
    public enum StandardString
    {
        Ok,
        Cancel,
        Yes,
        No,
        Apply,
        Back,
        Next,
        Finish,
        Close,
        Abort,
        Delete
    }
}
