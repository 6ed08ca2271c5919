/// <summary>
/// Static helpers for building a quad mesh, for converting between comma-separated strings and
/// numbers, vectors, rects and arrays, and for reporting time and platform strings. The scalar and
/// vector parsers put zero in for each bad field. The array parsers return an empty array if any
/// part fails. The joiners use ',', the separator the parsers split on.
/// </summary>
public class UTILITY {
    public static System.Int32[] kerning_values;

    /// <summary>
    /// Builds a two-triangle quad centred on the origin that reaches out to plus and minus width
    /// and height. Its UVs span x to x+width and y to y+height. Example: Rect(0,0,1,1) gives
    /// corners at ±1 and UVs covering the whole 0..1 texture.
    /// </summary>
    public static UnityEngine.Mesh RECT_MESH(UnityEngine.Rect dimensions)
    {
        UnityEngine.Mesh mesh = new UnityEngine.Mesh();
        UnityEngine.Vector3[] vertices = new UnityEngine.Vector3[4];
        vertices[0] = new UnityEngine.Vector3(dimensions.width, dimensions.height, 0f);
        vertices[1] = new UnityEngine.Vector3(-dimensions.width, dimensions.height, 0f);
        vertices[2] = new UnityEngine.Vector3(-dimensions.width, -dimensions.height, 0f);
        vertices[3] = new UnityEngine.Vector3(dimensions.width, -dimensions.height, 0f);
        UnityEngine.Vector2[] uv = new UnityEngine.Vector2[4];
        uv[0] = new UnityEngine.Vector2(dimensions.x + dimensions.width, dimensions.y + dimensions.height);
        uv[1] = new UnityEngine.Vector2(dimensions.x, dimensions.y + dimensions.height);
        uv[2] = new UnityEngine.Vector2(dimensions.x, dimensions.y);
        uv[3] = new UnityEngine.Vector2(dimensions.x + dimensions.width, dimensions.y);
        // Both triangles wind in the same direction: 2,1,0 and 0,3,2 share the diagonal from
        // corner 0 to corner 2.
        int[] triangles = new int[] { 2, 1, 0, 0, 3, 2 };
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        return mesh;
    }

    /// <summary>
    /// Null, non-numeric or out-of-range input gives 0, so a real 0 cannot be told apart from a
    /// failed parse.
    /// </summary>
    public static System.Int32 STRING_TO_INT(System.String input)
    {
        int value;
        if (!int.TryParse(input, out value))
        {
            value = 0;
        }
        return value;
    }

    public static System.Single STRING_TO_FLOAT(System.String input)
    {
        float value;
        if (!float.TryParse(input, out value))
        {
            value = 0f;
        }
        return value;
    }

    public static UnityEngine.Vector3 STRING_TO_VECTOR3(System.String input)
    {
        // At least three parts are needed and extra parts are ignored. Each bad part becomes 0 on
        // its own, so "1,x,3" gives (1,0,3). Null input throws at Split.
        string[] parts = input.Split(',');
        if (parts.Length < 3)
        {
            return UnityEngine.Vector3.zero;
        }
        float x;
        if (!float.TryParse(parts[0], out x))
        {
            x = 0f;
        }
        float y;
        if (!float.TryParse(parts[1], out y))
        {
            y = 0f;
        }
        float z;
        if (!float.TryParse(parts[2], out z))
        {
            z = 0f;
        }
        return new UnityEngine.Vector3(x, y, z);
    }

    public static UnityEngine.Vector2 STRING_TO_VECTOR2(System.String input)
    {
        string[] parts = input.Split(',');
        if (parts.Length < 2)
        {
            return UnityEngine.Vector2.zero;
        }
        float x;
        if (!float.TryParse(parts[0], out x))
        {
            x = 0f;
        }
        float y;
        if (!float.TryParse(parts[1], out y))
        {
            y = 0f;
        }
        return new UnityEngine.Vector2(x, y);
    }

    /// <summary>
    /// Reads x, y, width, height in that order; fewer than four parts gives an all-zero rect.
    /// </summary>
    public static UnityEngine.Rect STRING_TO_RECT(System.String input)
    {
        string[] parts = input.Split(',');
        if (parts.Length < 4)
        {
            return new UnityEngine.Rect(0f, 0f, 0f, 0f);
        }
        float x;
        if (!float.TryParse(parts[0], out x))
        {
            x = 0f;
        }
        float y;
        if (!float.TryParse(parts[1], out y))
        {
            y = 0f;
        }
        float width;
        if (!float.TryParse(parts[2], out width))
        {
            width = 0f;
        }
        float height;
        if (!float.TryParse(parts[3], out height))
        {
            height = 0f;
        }
        return new UnityEngine.Rect(x, y, width, height);
    }

    public static System.Single[] STRING_TO_FLOAT_ARRAY(System.String str)
    {
        // All or nothing: "1,2,x" returns an empty array, not a partial one. An empty string
        // splits into one empty part, which fails to parse, so it also returns empty.
        string[] parts = str.Split(',');
        float[] values = new float[parts.Length];
        float value = 0f;
        for (int i = 0; i < parts.Length; i++)
        {
            if (!float.TryParse(parts[i], out value))
            {
                return new float[0];
            }
            values[i] = value;
        }
        return values;
    }

    public static System.Int32[] STRING_TO_INT_ARRAY(System.String str)
    {
        string[] parts = str.Split(',');
        int[] values = new int[parts.Length];
        int value = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            if (!int.TryParse(parts[i], out value))
            {
                return new int[0];
            }
            values[i] = value;
        }
        return values;
    }

    public static System.String[] STRING_TO_STRING_ARRAY(System.String str)
    {
        return str.Split(',');
    }

    /// <summary>
    /// Joins in order without a trailing comma; an empty array gives an empty string.
    /// </summary>
    public static System.String FLOAT_ARRAY_TO_STRING(System.Single[] float_array)
    {
        if (float_array.Length < 1)
        {
            return string.Empty;
        }
        string result = float_array[0].ToString();
        for (int i = 1; i < float_array.Length; i++)
        {
            result = result + "," + float_array[i].ToString();
        }
        return result;
    }

    /// <summary>
    /// Example: [1, 2, 3] becomes "1,2,3", which STRING_TO_INT_ARRAY reads back as the same values.
    /// </summary>
    public static System.String INT_ARRAY_TO_STRING(System.Int32[] int_array)
    {
        if (int_array.Length < 1)
        {
            return string.Empty;
        }
        string result = int_array[0].ToString();
        for (int i = 1; i < int_array.Length; i++)
        {
            result = result + "," + int_array[i].ToString();
        }
        return result;
    }

    public static System.String STRING_ARRAY_TO_STRING(System.String[] string_array)
    {
        if (string_array.Length < 1)
        {
            return string.Empty;
        }
        string result = string_array[0];
        for (int i = 1; i < string_array.Length; i++)
        {
            result = result + "," + string_array[i];
        }
        return result;
    }

    public static System.String VECTOR3_TO_STRING(UnityEngine.Vector3 vector3)
    {
        // Writes "x,y,z" with each float's default formatting, the shape STRING_TO_VECTOR3 splits.
        return string.Concat(new object[] { vector3.x, ",", vector3.y, ",", vector3.z });
    }

    /// <summary>
    /// Returns the whole seconds elapsed since the fixed UTC origin built below, truncated toward
    /// zero.
    /// </summary>
    public static System.Int32 TIME_IN_SECONDS()
    {
        System.DateTime origin = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        double seconds = (System.DateTime.UtcNow - origin).TotalSeconds;
        return (int)seconds;
    }

    /// <summary>
    /// Both platform helpers return a fixed string whatever the running platform; BUILD_TARGET
    /// feeds the version field that Upload sends.
    /// </summary>
    public static System.String BUILD_TARGET()
    {
        return "Android";
    }

    public static System.String PLATFORM()
    {
        return "Android";
    }
}
