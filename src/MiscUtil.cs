// Small helpers shared by the game's scripts.
public static class MiscUtil
{
    // True when the array holds a string equal to s (a null array holds nothing).
    public static bool FindStringInArray(string s, string[] array)
    {
        if(array == null)
            return false;

        for(int i = 0; i < array.Length; ++i)
        {
            if(array[i] == s)
                return true;
        }

        return false;
    }
}
