/*
 * Registers three host commands. Each one only forwards to a static routine in AttributeToText or
 * RegistryUpdate, so the work itself lives outside this class.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

[assembly: CommandClass(typeof(AttribToText.ToolMain.Commands))]
namespace AttribToText.ToolMain
{
		public class Commands
		{
			[CommandMethod("ACM-Attributes-ToText")]
			public void AttributesToText()
			{
				AttributeToText.AttributesToText();
			}
			
			[CommandMethod("ACM-Attributes-ReName")]
			public void AttributesReName()
			{
				AttributeToText.AttributesReName();
			}

			[CommandMethod("ACM-Attributes-ToText-UNREGISTER")]
			public void UNREGISTER()
			{
				RegistryUpdate.UnregisterForDemandLoading();
			}
		}
}
