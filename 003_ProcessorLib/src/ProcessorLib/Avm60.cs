/*
 * Describes one processor model as a single shared instance whose names and capabilities come from
 * the common X20 base class.
 */
namespace ProcessorLib
{
	sealed class Avm60 : MrxX20Base
	{
		private Avm60() : base(X20ModelType.AVM60)
		{
		}
		
		public override string Name {
			get {
				return "AVM 60";
			}
		}
		public override string Model {
			get {
				return "AVM 60";
			}
		}

		public sealed override EqCaps getCaps()
		{
			return getMrxX20Caps(false, false, false);
		}
		
		public static readonly Avm60 singleton = new Avm60();
	}
}
