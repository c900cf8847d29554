/*
 * Package and command-set GUIDs kept as string constants for attribute use and as parsed Guid
 * values.
 */
using System;

namespace ValroNia.FortressConnectionService
{
    static class GuidList
    {
        public const string guidFortressConnectionServicePkgString = "62D7AF8C-D6FB-4a5f-84AC-5B397D72C1C3";

        public const string guidFortressConnectionServiceCmdSetString = "7BC6D040-FA19-4d49-B798-C7C7BDEDC094";

        public static readonly Guid guidFortressConnectionServicePkg = new Guid(guidFortressConnectionServicePkgString);
        public static readonly Guid guidFortressConnectionServiceCmdSet = new Guid(guidFortressConnectionServiceCmdSetString);
    };
};
