internal record CharByteEntry<TChar, TValue>(TChar Char, TValue Value);
