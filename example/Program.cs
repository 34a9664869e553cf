/*
 * Creates a message board from the routing catalogs of a folder, sends it one message type
 * descriptor and prints the responses.
 *   Example <catalog folder> <message type descriptor>
 */
using System;
using Sage.Messaging;

class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.Error.WriteLine("usage: Example <catalog folder> <message type descriptor>");
			return 2;
		}
		try
		{
			IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFolder(args[0]);
			Console.WriteLine(board.SendMessage(args[1], null));
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
			return 1;
		}
	}
}
