/*
 * Wraps one selected directory path in selectDir, and ToString returns it as a one-key JSON
 * object.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Tramitedoc.logic.bean
{
    class SelecDirectory
    {
        public string selectDir { get; set; }

        public SelecDirectory(string selectDir)
        {
            this.selectDir = selectDir;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
