using System.Diagnostics;

/// <summary>
/// Times slow operations such as file loads.
/// </summary>
public static class StopWatchHelper
{
	private static readonly Stopwatch watch = new Stopwatch();

	public static void Start()
	{
		watch.Reset();
		watch.Start();
	}
}
