using System;
using System.IO;
using TelbeRen.ValiFrame.Base;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>Loads a plug-in the way the example (and the framework) does.</summary>
    static class Plugin
    {
        public static T Create<T>(string assembly)
        {
            VFComponent creator;
            Assert.True(new VFComponentLoader().Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly + ".dll"), out creator));
            return (T)creator.CreateInstance();
        }
    }
}
