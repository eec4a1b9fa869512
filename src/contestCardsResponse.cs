/*
 * Holds a response status, a message and a list of cards, marked serializable so a serializer can
 * fill it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class contestCardsResponse
{
    public int status;
    public string message;
    public List<Card> data;
}
