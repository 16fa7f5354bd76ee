// Stand-in for the project's own TransactionInfo (absent from the first commit): the base of a store's purchase record.
public class TransactionInfo
{
}
