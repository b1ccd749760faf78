/*
 * Shows a full-screen page of swipe and button control instructions in the assigned GUI skin, and
 * returns to the "menu" scene on Escape.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class controls : MonoBehaviour
{
	public GUISkin skin;

	private string instructions;

	public controls()
	{
		// The text is built once, with a leading newline so the first line sits below the top
		// edge.
		instructions = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\n-Swipe right to move right.\n", "-Swipe left to move left.\n"), "-Swipe down to sit. Swipe up to stand.\n"), "-Swipe up while standing to jump.\n"), "-Press the punch button to punch.\n"), "-Press the kick button to kick.");
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.LoadLevel("menu");
		}
	}

	public virtual void OnGUI()
	{
		// GUI.skin is global, so it is set on every OnGUI call before drawing.
		GUI.skin = skin;
		// The label spans the whole screen, so the skin's label style sets wrapping and alignment.
		GUI.Label(new Rect(0f, 0f, Screen.width, Screen.height), instructions);
	}

	public virtual void Main()
	{
	}
}
