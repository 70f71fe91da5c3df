using Avalonia.Controls;
using SyvaRa;
using SyvaRa.Extensions;
using System;

namespace PelvizaData.CommonFiles
{
    /// <summary>
    /// Загрузка данных из бланка "rfstek", панели "АЭМП" (дополнительные данные по одночастотным помехам)
    /// </summary>
    public class CommonFileAemp : CommonFileRfstek
    {
        /// <summary>
        /// Only changes the file key to "aemp". Loading and saving are inherited unchanged from
        /// CommonFileRfstek.
        /// </summary>
        public CommonFileAemp()
        {
            Extension = "aemp";
        }
    }
}
