/*
 * Names three kinds of update as flag values 0, 1 and 2.
 */
using System;

namespace SocketTest
{
    [Flags]
    public enum UpdateType
    {
        User_count_update = 0,
        Query_result_status = 1,
        Server_is_full = 2
    }
}
