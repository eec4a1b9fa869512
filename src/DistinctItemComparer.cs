/*
 * Compares cards by cmId only, letting Distinct keep one card per cmId.
 */
using System.Collections.Generic;

public class DistinctItemComparer : IEqualityComparer<Card>
{
    public bool Equals(Card x, Card y)
    {
        return x.cmId == y.cmId;
    }

    public int GetHashCode(Card obj)
    {
        return obj.cmId.GetHashCode();
    }
}
