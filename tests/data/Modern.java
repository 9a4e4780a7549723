import java.util.function.Function;

/**
 * Test data: a record with a lambda and string concatenation (its text holds a null and a
 * supplementary character), compiled by the default javac.
 */
public record Modern(String name, int count) {
    public static void main(String[] args) {
        Function<String, String> greet = s -> "Hello, " + s + "!\0\uD83D\uDE00";
        Modern m = new Modern("Modern", args.length);
        System.out.println(greet.apply(m.name()) + " " + m.count() + " " + m);
    }
}
