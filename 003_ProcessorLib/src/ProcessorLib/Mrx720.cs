/*
 * Supplies the names and the non-520 capability set for one X20 model, reached only through its
 * static singleton instance.
 */
namespace ProcessorLib
{
	sealed class Mrx720 : MrxX20Base
	{
		private Mrx720() : base(X20ModelType.MRX720)
		{	
		}
		
		public override string Name {
			get {
				return "MRX 720";
			}
		}
		public override string Model {
			get {
				return "MRX 720";
			}
		}
		public sealed override EqCaps getCaps ()
		{
			return getMrxX20Caps(false,false,false);
		}
		
		public static readonly Mrx720 singleton = new Mrx720();
	}
}
