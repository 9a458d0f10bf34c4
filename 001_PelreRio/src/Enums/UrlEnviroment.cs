/*
 * Environments numbered from 1, so the default value 0 names no member.
 */
namespace PelreRio.Enums
{
    public enum UrlEnviroment
    {
        Test = 1,
        Prod = 2,
        Local = 3
    }
}
