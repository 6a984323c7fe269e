using System.Linq;
using UnityEngine;
using Xunit;
public class ScratchX : GameTest
{
	[Fact]
	public void Dbg()
	{
		StartStage(1);
		Run("wait 2");
		var al = Find<AccelLights>(); string s = "al " + al.transform.localPosition.x + " " + al.transform.localPosition.y + "\n";
		Run("tilt 0.6 0 -0.8", "wait 5"); s += "al " + al.transform.localPosition.x + " " + al.transform.localPosition.y + "\n";
		Run("tilt -0.2 0.2 -0.96", "wait 1"); s += "al " + al.transform.localPosition.x + " " + al.transform.localPosition.y + "\n";
		System.IO.File.WriteAllText("/tmp/ex1/dbg.txt", s + Log);
	}
}
