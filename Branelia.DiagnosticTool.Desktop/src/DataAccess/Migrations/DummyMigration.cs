/*
 * Empty class with no state or behaviour.
 */
namespace Branelia.DiagnosticTool.Desktop.DataAccess.Migrations
{
    public class DummyMigration
    {
        public DummyMigration()
        {
        }
    }
}
