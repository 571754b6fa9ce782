/*
 * Registers one model of the X20 family as a singleton with a private constructor; all
 * measurement, upload and XML behaviour is inherited from MrxX20Base.
 */
namespace ProcessorLib
{	
	sealed class Mrx1120 : MrxX20Base
	{		
		private Mrx1120() : base(X20ModelType.MRX1120)
		{
		}
		
		public override string Name {
			get {
				return "MRX 1120";
			}
		}
		public override string Model {
			get {
				return "MRX 1120";
			}
		}
		public sealed override EqCaps getCaps ()
		{
			return getMrxX20Caps(false,false,false);
		}
		
		public static readonly Mrx1120 singleton = new Mrx1120();
	}
}
