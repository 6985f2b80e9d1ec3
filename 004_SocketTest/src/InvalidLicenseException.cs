/*
 * Thrown by LicenseRequester.GetLicense when no license matches the username and key;
 * LicenseHolder catches it to deny the server.
 */
using System;

namespace SocketTest
{
    public class InvalidLicenseException: Exception
    {
    }
}
