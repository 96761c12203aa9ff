// The loader's part: makes the plug-in in the current folder and calls its Awake.
using System.Reflection;

typeof(SylaVan).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new SylaVan(), null);
