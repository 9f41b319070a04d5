/*
 * Dictionary keyed by string with object values, adding no members of its own.
 */
using System.Collections.Generic;

public class DSO : Dictionary<string, object>
{
}
