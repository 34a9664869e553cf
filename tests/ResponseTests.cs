/*
 * Tests parsing of response XML: a collection sorted into successes and errors, single and nested
 * error forms, formatted error text, and throwing when any error exists. It also covers creating
 * one response with a fallback target id, rejecting responses without TargetId or with an unknown
 * Status, and reading and writing return parameters.
 */
using Xunit;

namespace Sage.Messaging.Tests
{
	public class ResponseTests
	{
		/// <summary>
		/// Three responses: a success with one return parameter, a failure with a single Error, and
		/// a failure whose Errors wrapper holds two Error children.
		/// </summary>
		private const string Responses =
			"<MessageResponses>" +
			"<MessageResponse TargetId='Ok' Status='succeeded'><ReturnParams><ReturnParam Name='Count' Type='int'>3</ReturnParam></ReturnParams></MessageResponse>" +
			"<MessageResponse TargetId='Bad' Status='failed'><Error Code='7' Message='broken' /></MessageResponse>" +
			"<MessageResponse TargetId='Many' Status='failed'><Errors Code='0' Message='several'><Error Code='1' Message='first' /><Error Code='2' Message='second' /></Errors></MessageResponse>" +
			"</MessageResponses>";

		[Fact]
		public void ResponseCollectionClassifiesFindsAndReportsErrors()
		{
			MessageResponseCollection responses = new MessageResponseCollection(Responses);

			// Bad and Many count as errors and Ok as the one success.
			Assert.Equal(3, responses.Count);
			Assert.Equal(2, responses.ErrorCount);
			Assert.Equal(1, responses.SuccessCount);
			Assert.Equal("Ok", responses.Successes.Item(0).TargetId);
			Assert.Equal(7, responses.Errors.Find("Bad").Code);
			IErrorResponse many = responses.Errors.Find("Many");
			Assert.Equal(2, many.Errors.Count);
			Assert.Equal("second", many.Errors.Item(1).Message);
			// Xml keeps the nested Errors element as it was given, single quotes included.
			Assert.Contains("<Errors Code='0' Message='several'><Error Code='1' Message='first' /><Error Code='2' Message='second' /></Errors>", responses.Xml);
			// The header ends in "\n" while each target line ends in "\r\n". Bad's Code 7 appears
			// as "with Code: 7", Many's Code 0 is left out, and each child error follows on its
			// own tab-indented line.
			Assert.Equal("Following message targets returned errors in message response.\n" +
				"Target Id: Bad with Code: 7 has message: broken\r\n" +
				"Target Id: Many has message: several\r\n\tCode: 1 has message: first\r\n\tCode: 2 has message: second\r\n", responses.FormattedErrorString);
			Assert.Throws<MessageResponseErrorException>(() => responses.ThrowExceptionIfErrorExists());
			// A collection holding only successes does not throw.
			new MessageResponseCollection("<MessageResponses><MessageResponse TargetId='Ok' Status='succeeded' /></MessageResponses>").ThrowExceptionIfErrorExists();
		}

		[Fact]
		public void SuccessResponseKeepsItsReturnParams()
		{
			// "Ignored" is not used because the XML has its own TargetId. The last line of this
			// test shows that an empty TargetId falls back to this first argument.
			SuccessResponse response = (SuccessResponse)MessageResponse.Create("Ignored",
				"<MessageResponse TargetId='Ok' Status='succeeded'><ReturnParams><ReturnParam Name='Count' Type='int'>3</ReturnParam></ReturnParams></MessageResponse>");

			Assert.Equal("Ok", response.TargetId);
			Assert.Equal("3", ((ReturnParam)((ReturnParams)response.ReturnParams).Find("Count")).Value);
			// Re-serialized with double quotes, unlike the input.
			Assert.Equal("<MessageResponse TargetId=\"Ok\" Status=\"succeeded\"><ReturnParams><ReturnParam Name=\"Count\" Type=\"int\">3</ReturnParam></ReturnParams></MessageResponse>", response.Xml);
			Assert.Equal("Fallback", MessageResponse.Create("Fallback", "<MessageResponse TargetId='' Status='succeeded' />").TargetId);
		}

		[Fact]
		public void ResponseWithoutTargetIdOrKnownStatusIsRejected()
		{
			// Missing TargetId, missing Status and an unrecognized Status value are each rejected.
			Assert.Throws<MessageResponseParseException>(() => MessageResponse.Create("T", "<MessageResponse Status='succeeded' />"));
			Assert.Throws<MessageResponseParseException>(() => MessageResponse.Create("T", "<MessageResponse TargetId='T' />"));
			Assert.Throws<MessageResponseParseException>(() => MessageResponse.Create("T", "<MessageResponse TargetId='T' Status='maybe' />"));
		}

		[Fact]
		public void ReturnParamsReadAndWriteXml()
		{
			ReturnParam param = new ReturnParam();
			param.Xml = "<ReturnParam Name=\"Html\" Type=\"xml\">a &lt; b &amp; c</ReturnParam>";
			Assert.Equal("<ReturnParam Name=\"Html\" Type=\"xml\">a &lt; b &amp; c</ReturnParam>", param.Xml);
			// Xml keeps the entities while Text decodes them. After Value is set to markup, Text
			// gives its inner text "bold" and Name is unchanged.
			Assert.Equal("a < b & c", param.Text);
			param.Value = "<b>bold</b>";
			Assert.Equal("Html", param.Name);
			Assert.Equal("bold", param.Text);
			// Xml must hold a ReturnParam element, and any other root throws.
			Assert.Throws<MessageResponseParseException>(() => param.Xml = "<Other />");

			ReturnParams parameters = new ReturnParams();
			// An empty collection serializes to an empty string, not an empty element.
			Assert.Equal("", parameters.Xml);
			parameters.Xml = "<ReturnParams><ReturnParam Name='a' Type='string'>1 &amp; 2</ReturnParam><ReturnParam Name='b' Type='int'>2</ReturnParam></ReturnParams>";
			Assert.Equal(2, parameters.Count);
			Assert.Equal("int", ((ReturnParam)parameters.Find("b")).Type);
			parameters.Add(param);
			// The added parameter goes last, and its markup Value is written as child elements
			// rather than escaped.
			Assert.Equal("<ReturnParams><ReturnParam Name=\"a\" Type=\"string\">1 &amp; 2</ReturnParam><ReturnParam Name=\"b\" Type=\"int\">2</ReturnParam><ReturnParam Name=\"Html\" Type=\"xml\"><b>bold</b></ReturnParam></ReturnParams>", parameters.Xml);
		}
	}
}
