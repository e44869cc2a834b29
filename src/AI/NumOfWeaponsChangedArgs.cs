using System;

namespace AI
{
/// <summary>
/// Carries an alliance's new total of rockets.
/// </summary>
public class NumOfWeaponsChangedArgs : EventArgs{
	public NumOfWeaponsChangedArgs(){}
	public int NumWeapons { get; set; }
}
}
