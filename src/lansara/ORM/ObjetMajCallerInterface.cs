/*
 * Declares a callback whose terminate method receives an integer id and a status string.
 */
namespace lansara.ORM
{
    public interface ObjetMajCallerInterface
    {
        void terminate(int id, string status);
    }
}
