/*
 * A choice's title and the number Select passes on when that choice is clicked.
 */
using System;

[Serializable]
public class SelectParamPair
{
	public string title;
	public int data;
}
