/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using Models;
using System.Xml.Serialization;
using NAP;

public class WorldDump : 	MonoBehaviour{


}
