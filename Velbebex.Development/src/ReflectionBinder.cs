using System;
using System.Reflection;
using System.Globalization;

/// <summary>
/// An advanced binder that allows for the identification of generic functions/methods.
/// Use this instead of the standard <see cref="Binder"/> when using
/// techniques such as <see cref="MethodInfo.MakeGenericMethod(System.Type[])"/>.
/// </summary>
internal sealed class ReflectionBinder : Binder {
	private Type returnType;
	private Type[] genericArguments;
	private bool isGeneric;

	/// <summary>
	/// Empty constructor for cases when it is unknown which method
	/// signature will be used in a procedure.
	/// </summary>
	public ReflectionBinder() { }

	/// <summary>
	/// Return type constructor.
	/// </summary>
	/// <param name="t">The set return type of the search procedure.</param>
	public ReflectionBinder(Type t) { returnType = t; }

	/// <summary>
	/// Full constructor.
	/// </summary>
	/// <param name="t">The return type of the conducted search.</param>
	/// <param name="ts">The types of the intended generic parameters.</param>
	public ReflectionBinder(Type t, Type[] ts) { (returnType, genericArguments, isGeneric) = (t, ts, ts != null && ts.Length > 0); }

	/// <summary>
	/// Selects the first field whose type matches the type of the given value.
	/// </summary>
	/// <param name="bindingAttr">The subsequent set of binding flags.</param>
	/// <param name="match">The collection of field members available.</param>
	/// <param name="value">The value whose type the field must have.</param>
	/// <param name="culture">The cultural information of the search.</param>
	/// <returns>The matching field, a <see langword="null"/> reference otherwise.</returns>
	public override FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture) {
		FieldInfo[] fields; int index; FieldInfo field; bool matches;
		for (fields = match, index = 0; index < fields.Length; index++) {
			field = fields[index];
			// The value must not be null, because its runtime type is read here. Matching uses
			// exact type equality, so a field of a base type, an interface or a wider numeric type
			// is skipped.
			matches = field.FieldType.Equals(value.GetType());
			if (matches) {
				return field;
			}
		}
		// Reached when no field matches, including when the match array is empty.
		return default;
	}

	/// <summary>
	/// Bind a method whose parameter types match the types of the given arguments.
	/// </summary>
	/// <param name="bindingAttr">The default set of binding flags to apply to the search.</param>
	/// <param name="match">The available collection of queried method symbols.</param>
	/// <param name="args">The collection intended arguments to pass with the search.</param>
	/// <param name="modifiers">The collection intended modifiers to apply with the search.</param>
	/// <param name="culture">The provided cultural information applied to the search.</param>
	/// <param name="names">The names of the provided args.</param>
	/// <param name="state">The provided search state, always set to <see langword="null"/>.</param>
	/// <returns>The bound method on success, a <see langword="null"/> reference otherwise.</returns>
	public override MethodBase BindToMethod(BindingFlags bindingAttr, MethodBase[] match, ref object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] names, out object state) {
		MethodBase[] methods; int index; MethodBase method; bool mismatch;
		// The state is always null, so ReorderArgumentArray has nothing to undo after the call.
		for (state = null, methods = match, index = 0; index < methods.Length; index++) {
			method = methods[index];
			// A binder made with generic arguments only considers generic method definitions. Any
			// other binder only considers non-generic methods.
			mismatch = isGeneric != method.IsGenericMethodDefinition;
			if (mismatch) {
				continue;
			}
			if (isGeneric) {
				try {
					// As in SelectMethod, the definition is constructed with the generic arguments,
					// so parameters of type T are compared as their substituted types and the
					// returned method can be invoked.
					method = ((MethodInfo)method).MakeGenericMethod(genericArguments);
				} catch (System.Exception) {
					continue;
				}
			}
			var (_, ps) = (method, method.GetParameters());
			// The first method in array order wins, so the order of match decides between equal
			// candidates.
			if (ParametersMatch(ps, args)) {
				return method;
			}
		}
		return null;
	}

	/// <summary>
	/// Convert the search query to implicit or typed procedures.
	/// </summary>
	/// <param name="value">The provided value to convert.</param>
	/// <param name="type">The consistent type for conversion.</param>
	/// <param name="culture">The provided cultural information.</param>
	/// <returns>The converted value, a <see langword="null"/> reference if the cast is invalid.</returns>
	public override object ChangeType(object value, Type type, CultureInfo culture) {
		try {
			// Only InvalidCastException becomes null. Other conversion failures, such as
			// FormatException or OverflowException, still reach the caller.
			var converted = Convert.ChangeType(value, type);
			return converted;
		} catch (InvalidCastException) { return null; }
	}

	/// <summary>
	/// Leaves the order of the arguments unchanged.
	/// </summary>
	/// <param name="args">The available arguments of search methods.</param>
	/// <param name="state">The state returned by the binding procedure.</param>
	public override void ReorderArgumentArray(ref object[] args, object state) { }

	/// <summary>
	/// Select the available/applicable method from the available member collection provided.
	/// </summary>
	/// <param name="bindingAttr">The full set of binding flags to apply.</param>
	/// <param name="match">The available collection of matching members.</param>
	/// <param name="types">The relative parameters provided for overloaded members.</param>
	/// <param name="modifiers">The set of modifiers with which search results need compare.</param>
	/// <returns>The selected method, a <see langword="null"/> reference otherwise.</returns>
	public override MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, Type[] types, ParameterModifier[] modifiers) {
		MethodBase method; bool mismatch; Type[] arguments; bool countMismatch; var info = default(MethodInfo);
		for (int index = 0; index < match.Length; index++) {
			method = match[index];
			// The same generic filter as in BindToMethod, so both selection paths agree on which
			// methods take part.
			mismatch = isGeneric != method.IsGenericMethodDefinition;
			if (mismatch) {
				continue;
			}
			if (isGeneric) {
				arguments = method.GetGenericArguments();
				// Checking the count first avoids calling MakeGenericMethod with the wrong number
				// of arguments for most candidates.
				countMismatch = arguments.Length != genericArguments.Length;
				if (countMismatch) {
					continue;
				}
			}
			if (method is MethodInfo) {
				info = (MethodInfo)method;
				if (isGeneric) {
					try {
						// From here, method holds the constructed method. Its return type and
						// parameters then show the substituted types rather than the generic
						// parameters.
						method = info = info.MakeGenericMethod(genericArguments);
					} catch (System.Exception) {
						// A candidate whose constraints reject the given arguments makes
						// MakeGenericMethod throw. It is skipped, not reported.
						continue;
					}
				}
				// A null return type accepts any return type. The check runs on the constructed
				// method, so a method returning T matches when T is substituted with returnType.
				if (returnType != null && !info.ReturnType.Equals(returnType)) {
					continue;
				}
			}
			// Constructors are not MethodInfo, so they skip the return type check and are compared
			// on parameters only.
			var parameters = method.GetParameters();
			if (ParametersMatch(parameters, types)) {
				return method;
			}
		}
		return null;
	}

	/// <summary>
	/// Select an available property from a get of existing members.
	/// </summary>
	/// <param name="bindingAttr">The full set of binding flags to apply to the search.</param>
	/// <param name="match">The available collection of matching members.</param>
	/// <param name="returnType">The type the property must have.</param>
	/// <param name="indexes">The available indexes of the specified target member.</param>
	/// <param name="modifiers">The available/applied set of parameter modifiers.</param>
	/// <returns>The selected property, if applicable, a <see langword="null"/> reference otherwise.</returns>
	public override PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, Type returnType, Type[] indexes, ParameterModifier[] modifiers) {
		PropertyInfo[] properties; int index; bool matches; PropertyInfo property;
		for (properties = match, index = 0; index < properties.Length; index++) {
			property = properties[index];
			// This returnType is the parameter, which hides the field of the same name. The
			// property type must equal it exactly.
			matches = property.PropertyType.Equals(returnType);
			# pragma warning disable
			// Indexes must not be null. A property without indexers only matches an empty array.
			if (matches && ParametersMatch(property.GetIndexParameters(), indexes)) {
			# pragma warning restore
				return property;
			}
		}
		return default;
	}

	/// <summary>
	/// Determines whether the parameter types equal the types of the given arguments.
	/// </summary>
	/// <param name="parameters">The set of provided parameters to apply to the search.</param>
	/// <param name="arguments">The set of provided arguments to apply to the search.</param>
	/// <returns>Whether the given parameters match the given arguments.</returns>
	private bool ParametersMatch(ParameterInfo[] parameters, object[] arguments) {
		int index; bool differs;
		// A count mismatch rejects the method at once. Optional and params parameters are never
		// filled in.
		if (parameters.Length != arguments.Length) {
			return false;
		}
		for (index = 0; index < parameters.Length; index++) {
			// A null argument matches a parameter that can hold null; any other argument's runtime
			// type must equal the parameter type exactly. An int argument never matches an object
			// or long parameter.
			differs = arguments[index] == null
				? parameters[index].ParameterType.IsValueType && Nullable.GetUnderlyingType(parameters[index].ParameterType) == null
				: !parameters[index].ParameterType.Equals(arguments[index].GetType());
			if (differs) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Determines whether the parameter types equal the given types.
	/// </summary>
	/// <param name="parameters">The set of provided parameters to apply to the search.</param>
	/// <param name="arguments">The set of provided argument types to apply to the search.</param>
	/// <returns>Whether the given parameters match the given arguments.</returns>
	private static bool ParametersMatch(ParameterInfo[] parameters, Type[] arguments) {
		int index; bool differs;
		if (parameters.Length != arguments.Length) {
			return false;
		}
		for (index = 0; index < parameters.Length; index++) {
			// By-ref parameter types only match a type built with MakeByRefType.
			differs = !parameters[index].ParameterType.Equals(arguments[index]);
			if (differs) {
				return false;
			}
		}
		return true;
	}
}
