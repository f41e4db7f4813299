/*
 * Attribute carrying a single integer, order, set by its constructor.
 */
using System;

public class ScriptOrder : System.Attribute
{
    public int order;
    public ScriptOrder(int order)
    {
        this.order = order;
    }
}
