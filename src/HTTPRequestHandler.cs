// The handler of requests kept while the servers were unreachable, which sends them again on
// reconnection.
public class HTTPRequestHandler
{
	/// <summary>
	/// Sends again the requests kept while offline. No request of the game is kept for later (each
	/// one reports its failure to its caller instead), so there is nothing to send.
	/// </summary>
	public void ProcessQueue ()
	{
	}
}
