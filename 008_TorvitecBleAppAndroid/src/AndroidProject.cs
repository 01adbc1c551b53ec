/*
 * Holds a fixed export namespace string and exposes the assembly that contains this class.
 */
using System;
using System.Reflection;

namespace Torvitec.BleApp.Android
{
	public static class AndroidProject
	{
		public const String ExportNamespace = "eu.torvitec.ast.telnotra";

		public static Assembly Assembly
		{
			get { return typeof(AndroidProject).Assembly; }
		}
	}
}
