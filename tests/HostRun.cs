// Runs the start (host/) as a player would: a new process with its own data folder, fed typed lines.
using System.Diagnostics;
using System.IO;

public sealed class HostRun
{
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());

	// Starts the game, types the lines, and returns everything it printed.
	public string Play(params string[] lines)
	{
		string host = Path.Combine(Path.GetDirectoryName(typeof(HostRun).Assembly.Location), "host.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + host + "\" --seed 1")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		info.Environment["GAME_DATA_DIR"] = DataDir;
		using (Process p = Process.Start(info))
		{
			System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
			foreach (string line in lines)
				p.StandardInput.WriteLine(line);
			p.StandardInput.Close();
			p.WaitForExit();
			return output.Result;
		}
	}
}
