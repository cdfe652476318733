using Agilent.Vee.ObjectModel;

namespace Agilent.Vee.VeerunInterop
{
    /// <summary>
    /// These are the only flavor codes GetProductName accepts. Any value other than 1, 2, 5 or 6
    /// makes it throw.
    /// </summary>
    public static class Flavor
    {
        public static int VeeClassic { get { return 1; } }
        public static int VeeRunOnly { get { return 2; } }
        public static int VeeExpress { get { return 5; } }
        public static int VeeStudent { get { return 6; } }
    }
    
    public static class ProductInfo
    {
        public static string ShortCompanyName { get { return "Agilent"; } }
        public static int MajorVersion { get { return 9; } }
        public static int MinorVersion { get { return 31; } }
        public static int BuildNumber { get { return 16125; } }
        public static int Revision { get { return 0; } }

        /// <summary>
        /// This is kept as its own literal and is not built from MajorVersion and MinorVersion, so
        /// changing those leaves this text as it is.
        /// </summary>
        public static string MajorVersionString
        {
            get { return "9.3"; }
        }

        public static string CopyrightString
        {
            get { return "Copyright © 1991-2012 Agilent Technologies.  All Rights Reserved."; }
        }

        ////////////////////////////////////////////////////////
        public static string GetProductName(int flavor)
        {
            if (flavor == Flavor.VeeClassic)
            {
                return "VEE Pro";
            }
            else if (flavor == Flavor.VeeExpress)
            {
                return "VEE Express";
            }
            else if (flavor == Flavor.VeeRunOnly)
            {
                return "VEE Pro RunTime";
            }
            else if (flavor == Flavor.VeeStudent)
            {
                return "VEE Student";
            }
            else
	        {
                // An unlisted flavor throws instead of yielding a name, so callers must pass one
                // of the Flavor values.
                throw new System.ArgumentException(string.Format("Unknown flavor {0}", flavor));
	        }
        }

        ////////////////////////////////////////////////////////
        public static string GetFullProductName(int flavor)
        {
            // Example: flavor 2 gives "Agilent VEE Pro RunTime". An unknown flavor throws from
            // GetProductName before any text is built.
            return string.Format("{0} {1}", ShortCompanyName, GetProductName(flavor));
        }
    }

   /// <summary>
   /// VEE server mode defines.
   /// </summary>
    [System.Flags()]
    public enum ServerModeInfo : short
    {
        /// <summary>
        /// Allow remote procedure calls (RPCs) to the legacy VEE RPC API.
        /// </summary>
        SM_RPC_CALLABLE = 1,

        /// <summary>
        /// Allow COM activation via the VEECOM.getSession "factory" CoClass
        /// </summary>
        SM_COM_CALLABLE = 2,

        /// <summary>
        /// Allow COM activation via the VEECOM.Application interface.  This enum value does not make any VEE code callable via COM.
        /// Instead, it is only used to determine how the VEE ActiveX Control and VeeRun code should create and activate the VEE object.
        /// </summary>
        SM_COM_APPLICATION = 4,        

        /// <summary>No server mode is active.  This arises when server mode has not been set yet.</summary>
        SM_NONE = 0,
    };

    /// <summary>
    /// VEE constants (def_*).
   /// </summary>
    public static class VeeConstants
    {
        /// <summary>VEE property (PE_TYPE_*).</summary>
        public static int PE_TYPE_LOCALLIB = 3;
        public static int PE_TYPE_EXTERNALLIBALL = 6;
        public static int PE_TYPE_EXTERNALLIB = 5;
        public static int PE_TYPE_PROGRAM = 18;
        public static int PE_TYPE_USEROBJ = 1;
        public static int PE_TYPE_EXTERNALUF = 4;
        public static int PE_TYPE_LOCALUF = 2;
        
        // VEE object (def_*).
        public static short def_USER_FUNC_ERROR = 0;
        public static short def_USER_FUNC_LOCAL = 1;
        public static short def_USER_FUNC_EXTERNAL = 2;
        public static short def_USER_FUNC_DLL = 3;
        public static short def_USER_FUNC_RPC = 4;
        public static short def_FUNC_BUILT_IN = 5;
        public static short def_FUNC_ACTIVEX = 6;
        public static short def_OPERATOR = 7;
        public static short def_IF_THEN_ELSE = 8;
        public static short def_FUNC_VEE_OBJECT = 9;
        public static short def_GET_VARIABLE = 13;
        public static short def_SET_VARIABLE = 14;
        public static short def_FUNC_IO_DEVICE = 15;
        public static short def_FUNC_MATLAB = 16;
        public static short def_FUNC_DOTNET = 17;
        public static short def_FUNC_DOTNETSTATIC = 18;

        /// <summary>
        /// Convert the compatibility mode that is returned by dll_GetProperty
        /// </summary>
        /// <param name="compatMode">The compatibility mode, as a short</param>
        public static ExecutionMode ConvertShortToExecutionMode(short compatMode)
        {
            // Each compatibility mode is a single bit from 1 to 64. A combined value such as 3, or
            // 0, is rejected with ArgumentException rather than split into several modes.
            switch (compatMode)
            {
                case 1:
                    return ExecutionMode.BestEffort;

                case 2:
                    return ExecutionMode.BestEffortComExternalUserFunc;

                case 4:
                    return ExecutionMode.CommonExternalUserFunc;

                case 8:
                    return ExecutionMode.ComServerOnlyLocal;

                case 16:
                    return ExecutionMode.ComServerOnlyStayAlive;

                case 32:
                    return ExecutionMode.NativeComServerAway;

                case 64:
                    return ExecutionMode.NativeComServerOnlyLocal;

                default:
                    throw new System.ArgumentException(string.Format("Unknown ExecutionMode {0}", compatMode));
            }
        }

        /// <summary>
        /// Convert the view mode that is returned by dll_GetProperty
        /// </summary>
        /// <param name="viewMode">The view mode, as a short</param>
        public static ViewMode ConvertShortToViewMode(short viewMode)
        {
            // Only 0 and 1 are known view modes; anything else throws.
            switch (viewMode)
            {
                case 0:
                    return ViewMode.Detail;

                case 1:
                    return ViewMode.Panel;

                default:
                    throw new System.ArgumentException(string.Format("Unknown ViewMode {0}", viewMode));
            }
        }

        /// <summary>
        /// Convert an execution mode to the compatibility mode used by dll_GetProperty
        /// </summary>
        /// <param name="execMode">The enum to set the compatibility as.</param>
        /// <returns>The compatibility mode, as a short</returns>
        public static short ConvertExecutionModeToShort(ExecutionMode execMode)
        {
            // This is the inverse of ConvertShortToExecutionMode, and the two tables must stay in
            // step so a mode survives a round trip, e.g. ComServerOnlyLocal to 8 and back to
            // ComServerOnlyLocal.
            switch (execMode)
            {
                case Agilent.Vee.ObjectModel.ExecutionMode.BestEffort:
                    return 1;
                case Agilent.Vee.ObjectModel.ExecutionMode.BestEffortComExternalUserFunc:
                    return 2;
                case Agilent.Vee.ObjectModel.ExecutionMode.CommonExternalUserFunc:
                    return 4;
                case Agilent.Vee.ObjectModel.ExecutionMode.ComServerOnlyLocal:
                    return 8;
                case Agilent.Vee.ObjectModel.ExecutionMode.ComServerOnlyStayAlive:
                    return 16;
                case Agilent.Vee.ObjectModel.ExecutionMode.NativeComServerAway:
                    return 32;
                case Agilent.Vee.ObjectModel.ExecutionMode.NativeComServerOnlyLocal:
                    return 64;
                default:
                    throw new System.ArgumentException(string.Format("Unknown ExecutionMode {0}", execMode.ToString()));
            }
        }
    }
}
