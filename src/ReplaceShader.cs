/*
 * A serializable pair of a shader name string and the shader that replaces it.
 */
using System;
using UnityEngine;

[Serializable]
public class ReplaceShader
{
	public string original;
	public Shader replacementShader;
}
