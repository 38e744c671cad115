/*
 * A friend is a UserModel with nothing added; it gives friend lists their own element type.
 */
namespace Fentevan.Model
{
    public class FriendModel : UserModel
    {
    }
}
