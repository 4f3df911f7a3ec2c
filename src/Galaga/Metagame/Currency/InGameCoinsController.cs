/*
 * Adds no members and behaves exactly as InGameCurrencyController.
 */
namespace Pelsara.Galaga.Metagame.Currency
{
	public class InGameCoinsController : InGameCurrencyController 
	{
	}
}
