    /// <summary>
    /// Three named integer modes, 0 to 2; an uninitialized value equals SM_DEFAULT.
    /// </summary>
    public enum FDL_SEARCH_MODE
    {
        SM_DEFAULT = 0,
        SM_CRC32 = 1,
        SM_SIZE_CRC = 2,
    }
