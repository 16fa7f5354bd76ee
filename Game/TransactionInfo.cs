// The project's own TransactionInfo, absent from the first commit, written from its callers: the base of a store's purchase record.
public class TransactionInfo
{
}
