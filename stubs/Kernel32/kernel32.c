/* Stand-in for Windows' kernel32.dll (not Windows): ExitProcess, which src/ imports, ends the
   process at once with the code given. Built by stubs/Stubs.csproj with the machine's gcc. */
#include <unistd.h>

void ExitProcess(unsigned int exitCode)
{
	_exit((int)exitCode);
}
