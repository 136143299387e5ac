// Stand-in for the Asset Store plug-ins' common result and error models (SA.Common.Models) and the
// iOS plug-in's ISN_Result built on them.
namespace SA.Common.Models
{
	public class Error
	{
		public Error(int code, string description)
		{
			Code = code;
			Description = description;
		}

		public int Code { get; private set; }
		public string Description { get; private set; }
	}

	public class Result
	{
		public Result()
		{
		}

		public Result(Error error)
		{
			Error = error;
		}

		public Error Error { get; private set; }

		public bool IsSucceeded
		{
			get { return Error == null; }
		}
	}

	public class ISN_Result : Result
	{
	}
}
