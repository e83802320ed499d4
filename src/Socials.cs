/*
 * Reports the platform name, which is fixed as "android".
 */
using UnityEngine;

public class Socials {


	public static string platform { get { return "android"; }}
}
