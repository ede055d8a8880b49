// identifiants des blocs du manager (voir frblockdef dans manager.cs)
public static class defs
{
    /// <summary>
    /// The values are explicit, and declaration order is not numeric order: NBISINTOBJECT
    /// (0xE000003) sits after SHOWSYSTEMS (0xE000006). Together they cover 0xE000000 to 0xE00000A
    /// without gaps.
    /// </summary>
    public enum ids : uint
    {
        MANAGER_STARTEDSYSTEMS = 0xE000000,
        MANAGER_STARTSYSTEMS = 0xE000001,
        MANAGER_STOPSYSTEMS = 0xE000002,
        MANAGER_SELECTSYSTEMS = 0xE000004,
        MANAGER_HIDESYSTEMS = 0xE000005,
        MANAGER_SHOWSYSTEMS = 0xE000006,
        MANAGER_NBISINTOBJECT = 0xE000003,
        MANAGER_SETSTEPNUMBERS = 0xE000007,
        MANAGER_ENDSTEP = 0xE000008,
        MANAGER_ABORT = 0xE000009,
        MANAGER_GET_SYSTEM_PROPERTY = 0xE00000A
    }
}
