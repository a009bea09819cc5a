// The answer of a Graph API call made through FBController.API: the response's fields by name.
using System.Collections.Generic;

public class FBAPIResult
{
	public Dictionary<string, object> results = new Dictionary<string, object>();
}
