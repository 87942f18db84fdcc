/* Stand-in for the helper program (WxShopOfflineServerV3.exe) that FrmWhyAutoReg.ReStartProcess
   kills and starts again. It notes each start as one line "started PID" in starts.txt in its
   working folder, then runs until it is killed. */
#include <stdio.h>
#include <unistd.h>

int main(void)
{
    FILE *f = fopen("starts.txt", "a");
    if (f) {
        fprintf(f, "started %d\n", (int)getpid());
        fclose(f);
    }
    for (;;)
        pause();
}
