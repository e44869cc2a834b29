/*
 * Carries the attacking and the attacked alliance of a first strike to handlers of the bandwagon
 * event.
 */
using System;
using Models;
using UnityEngine;

namespace AI
{
public class JumpOnFirstStrikeBandwagonArgs : EventArgs{
	public JumpOnFirstStrikeBandwagonArgs(){}
	public AllianceModel AttackingAlliance { get; set; }
	public AllianceModel AttackedAlliance { get; set; }
}
}
