/*
 * Tests whether a table entry matches the table chosen in the combo box.
 */
using System.Windows.Forms;

namespace BrivaRel
{
   public partial class dlgColumnsTabDropDownList : Form
   {
      private bool IsSelectedTable(GarvaNor.TableInfo x)
      {
         // Compares by schema-qualified name; with nothing selected, reading the name throws.
         return x.SchemaAndName == ((GarvaNor.TableInfo)comboTables.SelectedItem).SchemaAndName;
      }

   }
}
