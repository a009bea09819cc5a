/*
 * Result handed to FBController.API callbacks: a string-keyed dictionary, initially empty.
 */
using System.Collections.Generic;

public class FBAPIResult
{
	public Dictionary<string, object> results = new Dictionary<string, object>();
}
