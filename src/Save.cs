// SaveLoadHandler imports it with `using static Save;` and uses none of its members
public static class Save
{
}
