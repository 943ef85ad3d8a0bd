/* Stand-in for Windows' kernel32 under Mono: SetDllDirectory only reports success,
   since Mono already searches the host's own folder for native libraries. */
int SetDllDirectory(const void *path) { return 1; }
