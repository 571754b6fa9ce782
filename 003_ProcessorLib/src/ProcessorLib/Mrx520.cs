/*
 * Defines a singleton model that takes 520-style capabilities and, unlike its siblings shown here,
 * reports a separate capability set for uploads by setting the upload flag.
 */
namespace ProcessorLib
{
	sealed class Mrx520 : MrxX20Base
	{
		private Mrx520() : base(X20ModelType.MRX520)
		{
		}
		
		public override string Name {
			get {
				return "MRX 520";
			}
		}
		public override string Model {
			get {
				return "MRX 520";
			}
		}
		public sealed override EqCaps getCaps ()
		{
			return getMrxX20Caps(true,false,false);
		}
		public sealed override EqCaps getUploadCaps()
		{
			return getMrxX20Caps(true, false, true);
		}
		
		public static readonly Mrx520 singleton = new Mrx520();
	}
}
