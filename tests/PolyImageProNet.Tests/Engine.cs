using System;
using System.Runtime.InteropServices;

namespace PolyImageProNet.Tests
{
    /// <summary>
    /// Tests begin behind the engine stand-in's licence check through its test-only export.
    /// </summary>
    static class Engine
    {
        [DllImport("PolyImagePro.dll")]
        static extern void cStandInGrantLicence(uint grant);

        public static PolyImagePro Licensed()
        {
            cStandInGrantLicence(1);
            try { return new PolyImagePro(); }
            finally { cStandInGrantLicence(0); }
        }

        public static void Grant(bool grant) { cStandInGrantLicence(grant ? 1u : 0u); }
    }
}
