/*
 * Defines numbered error codes, with zero reserved for no error.
 */
using Lanvalor.SS2_Win.Utility.Properties;

namespace Lanvalor.SS2_Win.Utility.SS2
{
    enum ERROR_CODE
    {
        NO_ERR = 0,
        /// <summary>
        /// Implicitly 1, so the following members are 2, 3 and 4.
        /// </summary>
        ERR_OUT_OF_TIME,
        ERR_EXCEPTION,
        ERR_DEVICE_NOT_FOUND,
        ERR_DEVICE_NOT_CONNECT,
    }
}
