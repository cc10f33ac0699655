/*
 * Groups digits in threes from the right: "1234567" becomes "1 234 567".
 */
using UnityEngine;

public static class StringHelper
{
    public static string addTSDSpace(this string number)
    {
        for(int i = number.Length - 3; i > 0; i -= 3)
        {
            number = number.Insert(i, " ");
        }

        return number;
    }
}
