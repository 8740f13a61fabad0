// Stand-in for the MegaFiers morph modifier: its morph targets are channels, each a name and a
// percent that can be set and read; no mesh is morphed, since there is no renderer.
using System.Collections.Generic;

public class MegaMorphChan
{
	public string name;
	public float percent;
}

public class MegaMorph : MegaModifier
{
	public List<MegaMorphChan> channels = new List<MegaMorphChan>();

	public float GetPercent(int pChannel) { return channels[pChannel].percent; }

	public void SetPercent(int pChannel, float pPercent) { channels[pChannel].percent = pPercent; }
}
