// Stand-in for the Guardant dongle API (GrdApi and its types), a hardware licence key with a native
// library that cannot be had here. Only the members ControlKey calls. It always refuses: no dongle
// is ever found, so ControlKey stays not initialised. No native library and no key are shipped.
namespace Guardant;

public enum GrdE { OK = 0, DongleNotFound = 1 }
public enum GrdFMR { GrdFMR_Local = 1 }
public enum GrdCHM { GrdCHM_Network = 0 }
public enum GrdF { FindFirst = 0, FindNext = 1 }
public enum GrdFM { GrdFM_ByNumber = 0 }
public enum GrdDT { GrdDT_Any = 0 }
public enum GrdFMI { GrdFMI_USB = 0 }
public enum GrdLM { GrdLM_Admin = 0 }
public enum GrdAlgNum : uint { }
public enum GrdPswd : uint { }

public struct FindInfo { }

public sealed class Handle { }

public static class GrdApi
{
    public static void SetPathToNativeLib(string path, string libName86, string libName64) { }

    public static GrdE GrdStartup(GrdFMR remoteMode) => GrdE.DongleNotFound;

    public static Handle GrdCreateHandle(GrdCHM mode) => new();

    public static GrdE GrdSetAccessCodes(Handle handle, uint publicCode, uint privateCode) => GrdE.DongleNotFound;

    public static GrdE GrdFind(Handle handle, GrdF mode, out uint id, out FindInfo findInfo)
    {
        id = 0;
        findInfo = new FindInfo();
        return GrdE.DongleNotFound;
    }

    public static GrdE GrdSetFindMode(Handle handle, GrdFMR remoteMode, GrdFM flags, uint prog, uint id, uint serNum, uint ver,
        uint mask, GrdDT type, uint model, GrdFMI interfaceType) => GrdE.DongleNotFound;

    public static GrdE GrdLogin(Handle handle, GrdLM mode) => GrdE.DongleNotFound;

    public static GrdE GrdCheck(Handle handle) => GrdE.DongleNotFound;

    public static GrdE GrdPI_Read(Handle handle, GrdAlgNum algNum, int offset, int length, out byte[] data, GrdPswd password)
    {
        data = [];
        return GrdE.DongleNotFound;
    }
}
