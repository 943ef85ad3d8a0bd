/*
 * Runs the Lua script named on the command line in a Lua state from lua51.dll next to the
 * executable. It sets the DLL search path, creates the state, opens the standard libraries, then
 * loads and calls the script. Exit codes: 0 success, 1 Lua error, 2 missing argument, 3 no state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

internal static class PobHost {
  private const string L = "lua51.dll";

  [DllImport(L, CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr luaL_newstate();
  [DllImport(L, CallingConvention = CallingConvention.Cdecl)] private static extern void luaL_openlibs(IntPtr s);
  [DllImport(L, CallingConvention = CallingConvention.Cdecl)] private static extern int luaL_loadfile(IntPtr s, [MarshalAs(UnmanagedType.LPStr)] string f);
  [DllImport(L, CallingConvention = CallingConvention.Cdecl)] private static extern int lua_pcall(IntPtr s, int nargs, int nres, int errfunc);
  [DllImport(L, CallingConvention = CallingConvention.Cdecl)] private static extern IntPtr lua_tolstring(IntPtr s, int idx, out UIntPtr len);

  [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
  private static extern bool SetDllDirectory(string path);

  private static int Main(string[] args) {
    if (args.Length < 1) { Console.Error.WriteLine("usage: pobhost <script.lua>"); return 2; }
    string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    // This runs before the first call into lua51.dll, so the library is looked up in the
    // executable's folder when that call binds it.
    SetDllDirectory(dir);
    IntPtr s = luaL_newstate();
    if (s == IntPtr.Zero) { Console.Error.WriteLine("could not start Lua"); return 3; }
    luaL_openlibs(s);
    int rc = luaL_loadfile(s, args[0]);
    // The call runs only if loading succeeded, so rc holds the first failing step's code, and
    // either failure leaves its message on top of the stack at index -1.
    if (rc == 0) rc = lua_pcall(s, 0, 0, 0);
    if (rc != 0) {
      UIntPtr len;
      IntPtr msg = lua_tolstring(s, -1, out len);
      Console.Error.WriteLine("Lua error: " + (msg == IntPtr.Zero ? "?" : Marshal.PtrToStringAnsi(msg)));
      return 1;
    }
    return 0;
  }
}
