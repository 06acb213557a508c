// Stand-in for the assistant program's COM controller, which can't be had here: it writes each
// state it is given to standard output, one line each.
using System;

namespace BravevioPPTHelper_X86Lib
{
    public class HHUIControllerClass
    {
        public void slotPPTStateChange(string state)
        {
            Console.WriteLine(state);
        }
    }
}
