using System;
using System.Collections.Generic;

namespace LorreNix.Parameters
{
    /// <summary>
    /// A dropdown's options and the one selected.
    /// </summary>
    [Serializable]
    public class DropdownInfo
    {
        public int IndexSelected;
        public List<string> Options;

        public DropdownInfo(int indexSelected, List<string> options)
        {
            IndexSelected = indexSelected;
            Options = options;
        }
    }
}
