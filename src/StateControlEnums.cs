// Named by `using` in the Star packet processors; a namespace needs a type to exist.
namespace StateControlEnums
{
	internal class StateControlEnums
	{
	}
}
