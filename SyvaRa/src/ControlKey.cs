/*
 * Wraps the Guardant dongle API. The constructor checks that the native libraries exist in the
 * base directory, starts the API and creates a handle. It then sets access codes, finds the first
 * key, binds the handle to that key number over USB and logs in as admin. Any failing step returns
 * early, leaving IsFindKey and IsInit false and SerialNumber empty. StartChecking then polls the
 * key every five seconds, and GetValue reads protected bytes as ASCII.
 */
using Guardant;
using System.Text;

namespace SyvaRa;

public class ControlKey
{
    private const uint adrr_type_programm = 0; // адрес для хранения типа программы
    private const int count_type_programm = 8; // количество байт типа программы, обязательно кратное, а то получим ошибку от АПИ

    private const uint hashKey = 0x00000000;
    private const uint publcKey = 0x00000000;
    private const uint readKey = 0x00000000;
    private const uint readPWD = 0x00000000;

    private const uint accessPublicCode = 0x00000000;
    private const uint accessPrivateCode = 0x00000000;
    private const uint piReadPassword = 0x00000000;

    private Handle grdHandle;

    public readonly bool IsFindKey;
    public readonly bool IsInit;

    public static string BaseDirectory
    {
        get
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    public event EventHandler<bool> KeyDisconnected;

    public readonly string SerialNumber = "";
    public ControlKey()
    {
        // The empty handler means KeyDisconnected.Invoke in StartChecking always has a subscriber.
        KeyDisconnected += (object s, bool a) =>
        {
        };

        string keyLib86 = "";
        string keyLib64 = "";
        // On an OS other than Windows or Linux both names stay empty. The combined path then names
        // the base folder itself, File.Exists returns false, and the error is shown.
        if (OperatingSystem.IsWindows())
        {
            keyLib64 = @"GrdAPI64.dll";
            keyLib86 = @"GrdAPI32.dll";
        }
        else if (OperatingSystem.IsLinux())
        {
            keyLib64 = @"libgrdapi.so";
            keyLib86 = @"libgrdapi.so";
        }

        // Both the 32-bit and 64-bit libraries must be present, regardless of the running process.
        if (!CheckLib(BaseDirectory, keyLib86, keyLib64))
        {
            BaseMessages.ShowError("Не удается загрузить библиотеку DLL 'GrdAPI' или одну из ее зависимостей");
            return;
        }

        GrdApi.SetPathToNativeLib(BaseDirectory, keyLib86, keyLib64);

        try
        {
            GrdApi.GrdStartup(GrdFMR.GrdFMR_Local);
            grdHandle = GrdApi.GrdCreateHandle(GrdCHM.GrdCHM_Network);
        }
        catch (Exception e)
        {
            return;
        }

        GrdApi.GrdStartup(GrdFMR.GrdFMR_Local);
        grdHandle = GrdApi.GrdCreateHandle(GrdCHM.GrdCHM_Network);

        var res = GrdApi.GrdSetAccessCodes(grdHandle, accessPublicCode, accessPrivateCode);
        if (res != GrdE.OK)
            return;


        uint num;
        FindInfo fi;
        // FindFirst returns the number of the first key found, and that number later becomes
        // SerialNumber.
        res = GrdApi.GrdFind(grdHandle, GrdF.FindFirst, out num, out fi);
        if (res != GrdE.OK)
            return;

        // Binds later calls on this handle to the key with that number, searched locally over USB
        // only.
        res = GrdApi.GrdSetFindMode(grdHandle, GrdFMR.GrdFMR_Local, GrdFM.GrdFM_ByNumber, 0, num, 0, 0, 0, GrdDT.GrdDT_Any, 0, GrdFMI.GrdFMI_USB);
        if (res != GrdE.OK)
            return;

        res = GrdApi.GrdLogin(grdHandle, GrdLM.GrdLM_Admin);
        if (res != GrdE.OK)
            return;

        // This point is reached only when every API call above returned OK.
        IsFindKey = true;

        SerialNumber = num.ToString();

        IsInit = true;
    }

    public async Task StartChecking()
    {
        // IsInit is readonly, so after a successful init this loop never ends.
        while (IsInit)
        {
            GrdE er = GrdE.OK;
            // GrdCheck runs on the thread pool so the awaiting caller is not blocked.
            await Task.Run(() =>
            {
                er = GrdApi.GrdCheck(grdHandle);
            });

            if (er != GrdE.OK)
            {
                // Raised on each failed check, so a missing key raises it every five seconds.
                KeyDisconnected.Invoke(this, false);
            }

            await Task.Delay(5000);
        }
    }

    public bool CheckLib(string baseDirectory, string libName86, string libName64)
    {
        var check86 = File.Exists(Path.Combine(baseDirectory, libName86));
        if (!check86) return false;
        var check64 = File.Exists(Path.Combine(baseDirectory, libName64));
        if (!check64) return false;

        return true;
    }

    protected string GetTypeProgramm()
    {
        // Reads count_type_programm bytes, using adrr_type_programm as the item number passed to
        // GrdPI_Read.
        return GetValue(adrr_type_programm, count_type_programm);
    }

    public string GetValue(uint num, int count = 1)
    {
        // Returns an empty string both when not initialized and on a failed read.
        if (!IsInit) return "";

        byte[] arr;
        var res1 = GrdApi.GrdPI_Read(grdHandle, (GrdAlgNum)num, 0, count, out arr, (GrdPswd)piReadPassword);
        if (res1 != GrdE.OK)
            return "";
        // Each byte maps to one character, and bytes above 127 become '?'.
        var value1 = Encoding.ASCII.GetString(arr);
        return value1;
    }

}
