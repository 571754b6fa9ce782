/*
 * Builds a query command that reads the reference level. Its getter sends the prefix plus "?", and
 * its setter yields null. A reply that starts with the prefix is accepted, and any other reply
 * asks for a retry.
 */
using System;

namespace ProcessorLib {
	class GetRefLevelCommand : CommandWithResult {
		string @base;
		string resultstr;
		string description;
		public GetRefLevelCommand() {
			@base = "ARCRLV";
			description = "Reading the reference level";
		}
		public override String setter() {
			return null;
		}
		public override String getter() {
			return @base+"?";
		}
		public override Result isRespOk(String response) {
			if(response.StartsWith(@base)) {
				// Everything after the prefix becomes result(); until a reply is accepted,
				// result() returns null.
				resultstr = response.Substring(@base.Length,response.Length-@base.Length);
				return Result.OK;
			} else {
				return Result.RETRY;
			}
		}
		public override String userDescription() {
			return description;
		}
		public override String result() {
			return resultstr;
		}
	}
}
