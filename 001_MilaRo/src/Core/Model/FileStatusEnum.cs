/*
 * File status values, with default integer values 0 through 5 in the order they are declared.
 */
namespace Milaro.Core.Model
{
    public enum FileStatusEnum
    {
        OK,
        NOT_FOUND,
        WRONG_PATH,
        PathNotFound,
        Successful,
        FileNotFound
    }


}
